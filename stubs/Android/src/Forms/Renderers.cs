// Stand-in for Xamarin.Forms.Platform.Android's activity, renderer and effect bases and extensions: the
// members the app's code calls. Plain: renderers keep their element and native control but never draw.
using System;
using System.ComponentModel;
using System.Linq;
using AColor = global::Android.Graphics.Color;
using AContext = global::Android.Content.Context;
using AView = global::Android.Views.View;
using AViewGroup = global::Android.Views.ViewGroup;
using AWebView = global::Android.Webkit.WebView;
using AEditText = global::Android.Widget.EditText;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Hosts a Forms application: LoadApplication makes it Application.Current and marks its pages and their
    /// elements platform-enabled as they arrive (Forms then sends alerts and runs pending actions); the first OnStart sends
    /// App.OnStart, OnStop sends OnSleep, a later OnStart sends OnResume. Back goes to the top modal page,
    /// then the main page (a NavigationPage pops), and else closes the activity.
    /// </summary>
    public class FormsAppCompatActivity : global::AndroidX.AppCompat.App.AppCompatActivity
    {
        Application _application;
        bool _started, _stopped;

        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        protected void LoadApplication(Application application)
        {
            _application = application ?? throw new ArgumentNullException(nameof(application));
            Application.Current = application;
            application.DescendantAdded += (s, e) => EnablePlatform(e.Element);
            application.ModalPushed += (s, e) => EnablePlatform(e.Modal);
            // A new main page (a navigation to a new root) is not announced as a descendant.
            application.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(Application.MainPage)) EnablePlatform(application.MainPage); };
            EnablePlatform(application);
        }

        static void EnablePlatform(Element element)
        {
            foreach (var v in element.Descendants().Prepend(element).OfType<VisualElement>()) v.IsPlatformEnabled = true;
            // Web views get the renderer the app registers for them (if any), so its client and script bridge serve the page.
            foreach (var web in element.Descendants().Prepend(element).OfType<WebView>())
                if (!WebRenderers.TryGetValue(web, out _) && Xamarin.Forms.Internals.Registrar.Registered.GetHandlerTypeForObject(web) is Type type && typeof(VisualElementRenderer<WebView>).IsAssignableFrom(type))
                {
                    var renderer = (VisualElementRenderer<WebView>)Activator.CreateInstance(type, global::Android.App.Application.Context);
                    WebRenderers.Add(web, renderer);
                    renderer.SetElement(web);
                }
        }

        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<WebView, object> WebRenderers = new System.Runtime.CompilerServices.ConditionalWeakTable<WebView, object>();

        /// <summary>The native web view a Forms web view is shown in (the host draws and fills its page).</summary>
        public static AWebView NativeWebView(WebView web) => WebRenderers.TryGetValue(web, out var renderer) ? (renderer as WebViewRenderer)?.Control : null;

        protected override void OnStart()
        {
            base.OnStart();
            if (_application == null) return;
            if (!_started) { _started = true; _application.SendStart(); }
            else if (_stopped) _application.SendResume();
            _stopped = false;
        }

        protected override void OnStop()
        {
            base.OnStop();
            _stopped = true;
            _application?.SendSleep();
        }

        public override void OnBackPressed()
        {
            var main = _application?.MainPage;
            var modal = main?.Navigation.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed()) main.Navigation.PopModalAsync();
                return;
            }
            if (main != null && main.SendBackButtonPressed()) return;
            base.OnBackPressed();
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) { OldElement = oldElement; NewElement = newElement; }
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public class VisualElementRenderer<TElement> : AViewGroup where TElement : VisualElement
    {
        protected VisualElementRenderer(AContext context) : base(context) { }

        public TElement Element { get; private set; }

        /// <summary>What the platform calls to attach the renderer to a Forms element.</summary>
        public void SetElement(VisualElement element)
        {
            var old = Element;
            if (old != null) old.PropertyChanged -= ElementPropertyChanged;
            Element = (TElement)element;
            if (Element != null) Element.PropertyChanged += ElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, Element));
        }

        void ElementPropertyChanged(object sender, PropertyChangedEventArgs e) => OnElementPropertyChanged(sender, e);
        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }
    }

    public class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        public ViewRenderer(AContext context) : base(context) { }
        public TNativeView Control { get; private set; }
        protected void SetNativeControl(TNativeView control) => Control = control;
    }

    public class EntryRenderer : ViewRenderer<Entry, AEditText>
    {
        public EntryRenderer(AContext context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            if (Control == null && e.NewElement != null) SetNativeControl(new AEditText(Context) { Text = e.NewElement.Text });
            base.OnElementChanged(e);
        }
    }

    public class WebViewRenderer : ViewRenderer<WebView, AWebView>
    {
        public WebViewRenderer(AContext context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            if (Control == null && e.NewElement != null) SetNativeControl(new AWebView(Context));
            base.OnElementChanged(e);
            Load();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == WebView.SourceProperty.PropertyName) Load();
        }

        void Load() { if (Element?.Source is UrlWebViewSource url && !string.IsNullOrEmpty(url.Url)) Control?.LoadUrl(url.Url); }
    }

    public class FrameRenderer : VisualElementRenderer<Frame>
    {
        public FrameRenderer(AContext context) : base(context) { }
    }

    public abstract class PlatformEffect : PlatformEffect<AViewGroup, AView> { }

    public static class ColorExtensions
    {
        public static AColor ToAndroid(this Color self) => AColor.Argb(Part(self.A), Part(self.R), Part(self.G), Part(self.B));
        static int Part(double v) => (int)Math.Round(Math.Clamp(v, 0, 1) * 255);
    }

    public static class ContextExtensions
    {
        /// <summary>Screen density of the stand-in phone (pixels per dp).</summary>
        internal const double Density = 3;
        public static float ToPixels(this AContext context, double dp) => (float)(dp * Density);
    }
}
