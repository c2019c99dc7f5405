// Stand-in for the phone's display and touch screen: the Forms page on top as lines of text, and taps and typing on it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Application = Xamarin.Forms.Application;

namespace AndroidHost
{
    static partial class ScreenText
    {
        /// <summary>A visible text on the screen and what tapping it does (null: nothing).</summary>
        sealed class Item
        {
            public string Line;
            public string Key;
            public Action Tap;
            public Entry Field;
            public bool Image;
            public int Taps = 1;
        }

        /// <summary>The page on top: the last popup, else the last modal page, else the main page; inside a NavigationPage its current page.</summary>
        static Page TopPage(out string where)
        {
            var app = Application.Current;
            var popups = PopupNavigation.Instance.PopupStack;
            var modals = app?.MainPage?.Navigation.ModalStack;
            Page page;
            if (popups.Count > 0) { page = popups[popups.Count - 1]; where = "popup"; }
            else if (modals != null && modals.Count > 0) { page = modals[modals.Count - 1]; where = "modal"; }
            else { page = app?.MainPage; where = null; }
            while (page is NavigationPage navigation)
                page = navigation.CurrentPage;
            return page;
        }

        public static void Write(StringBuilder text)
        {
            if (BrowserPage() is WebPage browser)
            {
                text.AppendLine("== Browser: " + AndroidHostBridge.Browser.Url + " ==");
                foreach (var item in browser.Items)
                    text.AppendLine(item.Line);
                return;
            }
            var page = TopPage(out var where);
            if (page == null)
            {
                text.AppendLine("(blank screen)");
                return;
            }
            var title = string.IsNullOrEmpty(page.Title) ? "" : ": " + page.Title;
            text.AppendLine($"== {page.GetType().Name}{title}{(where == null ? "" : " (" + where + ")")} ==");
            foreach (var item in Items(page))
                text.AppendLine(item.Line);
        }

        /// <summary>Taps the dialog button, toolbar item, button, list item or tappable text shown as <paramref name="target"/>.</summary>
        public static bool Tap(string target, int taps = 1)
        {
            var dialog = AndroidHostBridge.Dialogs.LastOrDefault(d => d.Buttons.Any(b => Same(b, target, false)))
                ?? AndroidHostBridge.Dialogs.LastOrDefault(d => d.Buttons.Any(b => Same(b, target, true)));
            if (dialog != null)
            {
                dialog.Answer(dialog.Buttons.FirstOrDefault(b => Same(b, target, false)) ?? dialog.Buttons.First(b => Same(b, target, true)));
                return true;
            }
            if (AndroidHostBridge.Dialogs.Count > 0)
                return false;
            var page = TopPage(out _);
            var items = (BrowserPage()?.Items ?? (page == null ? new List<Item>() : Items(page))).Where(i => i.Tap != null && i.Taps <= taps).ToList();
            var hit = items.FirstOrDefault(i => Same(i.Key, target, false)) ?? items.FirstOrDefault(i => Same(i.Key, target, true));
            // "<text> #2": the second of several shown with the same text.
            var nth = hit == null ? System.Text.RegularExpressions.Regex.Match(target, @"^(.+) #(\d+)$") : null;
            if (nth?.Success == true)
                hit = items.Where(i => Same(i.Key, nth.Groups[1].Value, true)).ElementAtOrDefault(int.Parse(nth.Groups[2].Value) - 1);
            hit?.Tap();
            return hit != null;
        }

        /// <summary>"field text": types the text into the entry whose placeholder, name or automation id begins the line.</summary>
        public static bool Type(string fieldAndText)
        {
            if (BrowserPage() is WebPage browser)
                return TypeIn(browser, fieldAndText);
            var page = TopPage(out _);
            if (page == null)
                return false;
            var nameScope = page;
            var match = Items(page).Where(i => i.Field != null)
                .SelectMany(i => Names(i.Field, nameScope).Select(n => (i.Field, Name: n)))
                .Where(f => fieldAndText.StartsWith(f.Name + " ", StringComparison.OrdinalIgnoreCase) || string.Equals(fieldAndText, f.Name, StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(f => f.Name.Length).FirstOrDefault();
            if (match.Field == null)
                return page is ContentPage content && content.Content != null && WebViewIn(content.Content) is WebView web && TypeIn(PageIn(web), fieldAndText);
            var entry = match.Field;
            SetFocused(entry, true);
            // The whole text is set in one assignment, so the entry's TextChanged is raised once,
            // whereas on a phone the keyboard changes the text key by key and raises it for each
            // change.
            entry.Text = fieldAndText.Length > match.Name.Length ? fieldAndText.Substring(match.Name.Length + 1) : "";
            SetFocused(entry, false);
            return true;
        }

        /// <summary>A tap on a link to <paramref name="url"/> that the web page shown holds: the app may cancel it (and open it elsewhere), else the web view loads it.</summary>
        public static bool FollowLink(string url)
        {
            if (BrowserPage() is WebPage browser)
            {
                var linked = browser.Links.Contains(url);
                if (linked)
                    AndroidHostBridge.Browser.LoadUrl(url);
                return linked;
            }
            var web = TopPage(out _) is ContentPage page && page.Content != null ? WebViewIn(page.Content) : null;
            if (web == null || !PageIn(web).Links.Contains(url))
                return false;
            var args = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url);
            ((IWebViewController)web).SendNavigating(args);
            if (!args.Cancel)
                web.Source = url;
            return true;
        }

        static WebView WebViewIn(Element element) =>
            element as WebView ?? ((IElementController)element).LogicalChildren.Select(WebViewIn).FirstOrDefault(w => w != null);

        static IEnumerable<string> Names(Entry entry, Page page)
        {
            if (!string.IsNullOrEmpty(entry.Placeholder)) yield return entry.Placeholder;
            if (!string.IsNullOrEmpty(entry.AutomationId)) yield return entry.AutomationId;
            var scope = page.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .FirstOrDefault(f => f.GetValue(page) == entry);
            if (scope != null) yield return scope.Name;
        }

        /// <summary>What the platform does when an entry gains or loses the keyboard focus (Forms then raises Focused/Unfocused).</summary>
        static void SetFocused(VisualElement element, bool focused)
        {
            // Forms on Android sets IsFocused from its renderer when the native view gains or
            // loses focus; here the same key is set directly, with no native view and no keyboard
            // shown.
            var key = (BindablePropertyKey)typeof(VisualElement).GetField("IsFocusedPropertyKey", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);
            ((IElementController)element).SetValueFromRenderer(key, focused);
        }

        static bool Same(string shown, string target, bool ignoreCase) =>
            shown != null && string.Equals(Normal(shown), Normal(target), ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);

        static string Normal(string s) => string.Join(" ", (s ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries));

        static List<Item> Items(Page page)
        {
            var items = new List<Item>();
            var toolbar = page.ToolbarItems.Where(t => t.IsEnabled).Select(t => (t, Name: t.Text ?? (t.IconImageSource as FileImageSource)?.File)).ToList();
            foreach (var (item, name) in toolbar)
                items.Add(new Item { Line = $"[{name}] (toolbar)", Key = name, Tap = ((IMenuItemController)item).Activate });
            if (page is ContentPage content && content.Content != null)
                Walk(content.Content, items, null);
            // A tap area drawn only with images (a check box) is also tapped by the text beside it.
            for (var i = items.Count - 2; i >= 0; i--)
                if (items[i].Image && items[i + 1].Tap == null) items[i + 1].Tap = items[i].Tap;
            return items;
        }

        /// <summary>The visible elements' texts in order; rowTap is the list row an element sits in.</summary>
        static void Walk(Element element, List<Item> items, Action rowTap)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            // Every visible element is listed, whether or not it lies within the screen or the
            // shown part of a scroll view, unlike a phone, which shows only that part.
            switch (element)
            {
                case Label label:
                    var text = label.FormattedText?.ToString() ?? label.Text;
                    if (!string.IsNullOrWhiteSpace(text))
                        items.Add(new Item { Line = text, Key = text, Tap = TapOf(label) ?? rowTap });
                    return;
                case Button button:
                    var caption = button.Text ?? (button.ImageSource as FileImageSource)?.File;
                    items.Add(new Item { Line = $"[{caption}]" + (button.IsEnabled ? "" : " (disabled)"), Key = caption, Tap = button.IsEnabled ? button.SendClicked : null });
                    return;
                case Entry entry:
                    var value = entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text;
                    items.Add(new Item { Line = $"<{entry.Placeholder ?? entry.AutomationId}: {value}>", Field = entry });
                    return;
                case Editor editor:
                    // An editor gets no Field, so `type` cannot fill it, though on a phone an
                    // editor takes typed text.
                    items.Add(new Item { Line = $"<{editor.Placeholder}: {editor.Text}>" });
                    return;
                case Picker picker:
                    items.Add(new Item { Line = $"<{picker.Title}: {(picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : picker.SelectedItem)}>" });
                    // The choices are listed under the picker and a tap sets SelectedIndex at
                    // once, whereas on Android they appear only in a dialog after the picker is
                    // tapped.
                    for (int i = 0; i < picker.Items.Count; i++)
                    {
                        var index = i;
                        items.Add(new Item { Line = "  - " + picker.Items[i], Key = picker.Items[i], Tap = () => picker.SelectedIndex = index });
                    }
                    return;
                case Switch toggle:
                    // A switch gets no tap here, unlike Forms on Android, where tapping one flips
                    // IsToggled.
                    items.Add(new Item { Line = toggle.IsToggled ? "[on]" : "[off]" });
                    return;
                case CheckBox check:
                    items.Add(new Item { Line = check.IsChecked ? "[x]" : "[ ]", Key = "[ ]", Tap = () => check.IsChecked = !check.IsChecked });
                    return;
                case Image image:
                    // An image with its own tap gesture (a logo tapped twice) is tapped by its name.
                    var own = image.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                    if ((own != null ? TapOf(image) : TapOf(image.Parent)) is Action area && image.Source is FileImageSource file)
                        items.Add(new Item { Line = $"[{file.File}]" + (own?.NumberOfTapsRequired > 1 ? " (double tap)" : ""), Key = file.File, Tap = area, Image = own == null, Taps = own?.NumberOfTapsRequired ?? 1 });
                    return;
                case ActivityIndicator busy:
                    if (busy.IsRunning) items.Add(new Item { Line = "(busy)" });
                    return;
                case WebView web:
                    var address = web.Source is UrlWebViewSource url ? url.Url : web.Source is HtmlWebViewSource ? "(html page)" : "";
                    items.Add(new Item { Line = "WebView: " + address });
                    items.AddRange(PageIn(web).Items);
                    return;
                case ListView list:
                    WalkListView(list, items);
                    return;
                case CarouselView carousel:
                    var shown = carousel.ItemsSource?.Cast<object>().ElementAtOrDefault(carousel.Position);
                    WalkList(shown == null ? null : new[] { shown }, carousel.ItemTemplate, carousel, items, null);
                    return;
                case SelectableItemsView selectable:
                    WalkList(selectable.ItemsSource, selectable.ItemTemplate, selectable, items,
                        selectable.SelectionMode == SelectionMode.None ? null : (i, o) => () => selectable.SelectedItem = o);
                    return;
            }
            var tap = TapOf(element) ?? rowTap;
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                Walk(child, items, tap);
        }

        static void WalkListView(ListView list, List<Item> items)
        {
            void Extra(object headerOrFooter)
            {
                if (headerOrFooter is View view) Walk(view, items, null);
                else if (headerOrFooter != null) items.Add(new Item { Line = headerOrFooter.ToString() });
            }
            Extra(list.Header);
            if (!list.IsGroupingEnabled)
                WalkList(list.ItemsSource, list.ItemTemplate, list, items, (i, o) => () => list.NotifyRowTapped(i, null));
            else
            {
                var groupIndex = 0;
                foreach (var group in list.ItemsSource ?? Array.Empty<object>())
                {
                    var g = groupIndex++;
                    WalkList(new[] { group }, list.GroupHeaderTemplate, list, items, null);
                    WalkList(group as IEnumerable, list.ItemTemplate, list, items, (i, o) => () => list.NotifyRowTapped(g, i, null));
                }
            }
            Extra(list.Footer);
        }

        /// <summary>Each item as its template shows it (the template's content bound to the item), else its text.</summary>
        static void WalkList(IEnumerable source, DataTemplate template, Element list, List<Item> items, Func<int, object, Action> rowTap)
        {
            var index = 0;
            foreach (var item in source ?? Array.Empty<object>())
            {
                var tap = rowTap?.Invoke(index++, item);
                var chosen = template is DataTemplateSelector selector ? selector.SelectTemplate(item, list) : template;
                // Content is created for every item in the source, whereas a ListView or
                // CollectionView on Android creates views only for the rows in view and reuses
                // them.
                var made = chosen?.CreateContent();
                var view = made is ViewCell cell ? cell.View : made as View;
                if (made is TextCell textCell)
                {
                    textCell.BindingContext = item;
                    items.Add(new Item { Line = "- " + textCell.Text + (string.IsNullOrEmpty(textCell.Detail) ? "" : " / " + textCell.Detail), Key = textCell.Text, Tap = tap });
                }
                else if (view != null)
                {
                    if (made is Element madeElement) madeElement.Parent = list;
                    ((BindableObject)made).BindingContext = item;
                    var row = new List<Item>();
                    Walk(view, row, tap);
                    if (row.Count > 0) row[0].Line = "- " + row[0].Line;
                    items.AddRange(row);
                }
                else
                    items.Add(new Item { Line = "- " + item, Key = item?.ToString(), Tap = tap });
            }
        }

        /// <summary>The tap gesture of a view, if it has one.</summary>
        static Action TapOf(Element element) =>
            element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap
                ? () => tap.SendTapped(view)
                : null;
    }
}
