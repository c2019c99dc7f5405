// Stand-in for the phone's web engine on the screen: a page shown in a web view (the app's or the browser's) as lines
// of text, read from its HTML: its links, and its form's fields and buttons, filled by typing and sent by a tap.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using Android.App;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AWebView = Android.Webkit.WebView;

namespace AndroidHost
{
    static partial class ScreenText
    {
        sealed class WebPage
        {
            public readonly List<Item> Items = new List<Item>();
            public readonly List<string> Links = new List<string>();
            public readonly List<(string Name, string Shown)> Fields = new List<(string, string)>();
            public Dictionary<string, string> Typed;
        }

        /// <summary>What was typed into a loaded page's fields (a page loaded again starts empty, as in a browser).</summary>
        static readonly ConditionalWeakTable<string, Dictionary<string, string>> TypedIn = new ConditionalWeakTable<string, Dictionary<string, string>>();

        static string Attr(string tag, string name) =>
            Regex.Match(tag, @"\s" + name + @"\s*=\s*""([^""]*)""", RegexOptions.IgnoreCase) is { Success: true } m ? WebUtility.HtmlDecode(m.Groups[1].Value) : null;

        /// <summary>The page of a web view on the app's screen: its HTML source, else what its native view loaded.</summary>
        static WebPage PageIn(WebView web) => web.Source is HtmlWebViewSource source ? Read(source.Html, source.BaseUrl, null)
            : FormsAppCompatActivity.NativeWebView(web) is AWebView native ? Read(native.Html, native.Url, native) : new WebPage();

        /// <summary>
        /// The page's lines in order: text, links as "text (link: address)", fields as "&lt;placeholder: value&gt;" (typed
        /// by placeholder or name), buttons as "[caption]": a tap sends the button's form and the view loads the answer.
        /// </summary>
        static WebPage Read(string html, string url, AWebView view)
        {
            var page = new WebPage { Typed = TypedIn.GetOrCreateValue(html ?? "") };
            var line = new StringBuilder();
            string href = null;
            var hidden = false;
            List<(string Name, string Value)> form = null;
            Action send = null;
            string Address(string to) => Uri.TryCreate(url, UriKind.Absolute, out var at) ? new Uri(at, to).ToString() : to;
            void Flush()
            {
                var text = Normal(line.ToString());
                line.Clear();
                if (text.Length > 0) page.Items.Add(new Item { Line = "  " + text });
            }
            foreach (Match m in Regex.Matches(html ?? "", @"<(/?)(\w*)([^>]*)>|[^<]+"))
            {
                var (end, tag) = (m.Groups[1].Length > 0, m.Groups[2].Value.ToLowerInvariant());
                if (!m.Value.StartsWith("<"))
                {
                    if (!hidden) line.Append(WebUtility.HtmlDecode(m.Value));
                }
                else if (tag is "script" or "style" or "title")
                    hidden = !end;
                else if (tag == "a" && !end)
                    href = Attr(m.Value, "href");
                else if (tag == "a" && href != null)
                {
                    page.Links.Add(Address(href));
                    line.Append(" (link: " + Address(href) + ")");
                    href = null;
                }
                else if (tag == "form" && !end)
                {
                    Flush();
                    var fields = form = new List<(string, string)>();
                    var (to, post) = (Address(Attr(m.Value, "action") ?? ""), string.Equals(Attr(m.Value, "method"), "post", StringComparison.OrdinalIgnoreCase));
                    send = view == null ? null : () =>
                    {
                        var data = string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Name) + "=" + Uri.EscapeDataString(page.Typed.GetValueOrDefault(f.Name) ?? f.Value ?? "")));
                        if (post) view.PostUrl(to, Encoding.UTF8.GetBytes(data));
                        else view.LoadUrl(to.Split('?')[0] + "?" + data);
                    };
                }
                else if (tag == "input")
                {
                    Flush();
                    var (name, hint, value) = (Attr(m.Value, "name") ?? "", Attr(m.Value, "placeholder"), Attr(m.Value, "value"));
                    form?.Add((name, value));
                    page.Fields.Add((name, hint ?? name));
                    value = page.Typed.GetValueOrDefault(name) ?? value ?? "";
                    page.Items.Add(new Item { Line = $"  <{hint ?? name}: {(Attr(m.Value, "type") == "password" ? new string('*', value.Length) : value)}>" });
                }
                else if (tag == "button" && end)
                {
                    var caption = Normal(line.ToString());
                    line.Clear();
                    page.Items.Add(new Item { Line = $"  [{caption}]", Key = caption, Tap = send });
                }
                else if (tag is "p" or "div" or "br" or "li" or "tr" or "h1" or "h2" or "h3" or "button" or "form")
                {
                    Flush();
                    if (tag == "form") (form, send) = (null, null);
                }
            }
            Flush();
            return page;
        }

        /// <summary>"field text" into a field of the page: by its placeholder or name.</summary>
        static bool TypeIn(WebPage page, string fieldAndText)
        {
            var match = page.Fields.SelectMany(f => new[] { f, (f.Name, Shown: f.Name) })
                .Where(f => fieldAndText.StartsWith(f.Shown + " ", StringComparison.OrdinalIgnoreCase) || string.Equals(fieldAndText, f.Shown, StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(f => f.Shown.Length).FirstOrDefault();
            if (match.Name == null)
                return false;
            page.Typed[match.Name] = fieldAndText.Length > match.Shown.Length ? fieldAndText.Substring(match.Shown.Length + 1) : "";
            return true;
        }

        /// <summary>The browser app in front of the app, as the screen shows it.</summary>
        static WebPage BrowserPage() => AndroidHostBridge.Browser is AWebView browser ? Read(browser.Html, browser.Url, browser) : null;
    }
}
