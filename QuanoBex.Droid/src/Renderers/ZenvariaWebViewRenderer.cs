/*
 * Lets page script call into C# and keeps the Forms element in step with page loads. After each
 * load, the client injects the callback function and build number when the element has a
 * ResponseCallback, can resize the element to the page's scroll height, and raises Navigated. Each
 * link load first raises Navigating, which can cancel it. A page call travels from
 * invokeCSharpZenvariaAction to the bridge, which finds the renderer through a weak reference and
 * passes the data to the element's InvokeAction.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Webkit;
using Android.Widget;
using Java.Interop;
using QuanoBex.Controls;
using QuanoBex.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using WebView = Xamarin.Forms.WebView;
using AWebView = global::Android.Webkit.WebView;

[assembly: ExportRenderer(typeof(ZenvariaWebView), typeof(ZenvariaWebViewRenderer))]
namespace QuanoBex.Droid.Renderers
{
    /// <summary>
    /// Hosts a ZenvariaWebView in a native Android WebView with JavaScript on, a bridge object
    /// named jsQuanoBexBridge, and a client that injects a page-side callback function.
    /// </summary>
    public class ZenvariaWebViewRenderer : WebViewRenderer
    {
        public ZenvariaWebViewRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                // The client receives the current element cast to ZenvariaWebView. A plain WebView
                // gives null, and OnPageFinished then does nothing of its own.
                var zenvariaWebView = Element as ZenvariaWebView;
                Control.Settings.JavaScriptEnabled = true;
                Control.SetWebViewClient(new ZenvariaWebViewClient(zenvariaWebView));
                // With multiple windows turned off, links that ask for a new window load in this
                // one.
                Control.Settings.SetSupportMultipleWindows(false);
            }

            // Detaching the old element removes the bridge and clears its callback, so the page
            // can no longer reach an element that is going away.
            if (e.OldElement != null)
            {
                Control?.RemoveJavascriptInterface("jsQuanoBexBridge");
                var zenvariaWebView = e.OldElement as ZenvariaWebView;
                zenvariaWebView.ResponseCallback = null;
            }

            if (e.NewElement != null)
            {
                // The bridge name must match the name used in the script that
                // ZenvariaWebViewClient injects, or page calls will fail.
                Control?.AddJavascriptInterface(new JsBridge(this), "jsQuanoBexBridge");
            }

            // A transparent background lets whatever sits behind the view show through around the
            // page content.
            Control?.SetBackgroundColor(Android.Graphics.Color.Transparent);
        }

        /// <summary>
        /// Holds the renderer through a weak reference, so the bridge kept by the WebView does not
        /// keep the renderer alive. Once the renderer is collected, page calls are dropped.
        /// </summary>
        private class JsBridge : Java.Lang.Object
        {
            readonly WeakReference<ZenvariaWebViewRenderer> _zenvariaWebViewRenderer;

            public JsBridge(ZenvariaWebViewRenderer zenvariaWebViewRenderer)
            {
                _zenvariaWebViewRenderer = new WeakReference<ZenvariaWebViewRenderer>(zenvariaWebViewRenderer);
            }

            /// <summary>
            /// JavascriptInterface makes the method visible to page script. Export fixes its Java
            /// name as invokeCallbackAction, which is the name the injected function calls.
            /// </summary>
            [Android.Webkit.JavascriptInterface]
            [Export("invokeCallbackAction")]
            public void InvokeAction(string data)
            {
                if (_zenvariaWebViewRenderer != null && _zenvariaWebViewRenderer.TryGetTarget(out var hybridRenderer))
                {
                    (hybridRenderer.Element as ZenvariaWebView)?.InvokeAction(data);
                }
            }
        }

        private class ZenvariaWebViewClient : WebViewClient
        {
            /// <summary>
            /// Defines invokeCSharpZenvariaAction in the page, which forwards its argument to the
            /// bridge method exported as invokeCallbackAction.
            /// </summary>
            private const string JAVASCRIPT_FUNCTION = "function invokeCSharpZenvariaAction(data){jsQuanoBexBridge.invokeCallbackAction(data);}";
            /// <summary>
            /// A property set on the injected function to hand the app build number to the page.
            /// </summary>
            private const string JAVASCRIPT_APP_BUILD_NUMBER = "invokeCSharpZenvariaAction.appBuildNumber";

            ZenvariaWebView _zenvariaWebView;

            public ZenvariaWebViewClient(ZenvariaWebView zenvariaWebView)
            {
                _zenvariaWebView = zenvariaWebView;
            }

            /// <summary>
            /// This is async void so it can await the height query. When FixedScrollHeight is on,
            /// Navigated is raised only after that wait.
            /// </summary>
            public async override void OnPageFinished(AWebView view, string url)
            {
                base.OnPageFinished(view, url);
                if (_zenvariaWebView != null)
                {
                    if (_zenvariaWebView.ResponseCallback != null)
                    {
                        view.EvaluateJavascript(JAVASCRIPT_FUNCTION, null);
                        // AppBuildNumber is joined into the script as bare text, so a value such
                        // as 1234 becomes the assignment
                        // "invokeCSharpZenvariaAction.appBuildNumber = 1234".
                        view.EvaluateJavascript(JAVASCRIPT_APP_BUILD_NUMBER + " = " + _zenvariaWebView.AppBuildNumber, null);
                    }
                    if(_zenvariaWebView?.FixedScrollHeight?? false)
                    {
                        // Get the height after the content is loaded in the web view
                        var javascriptIntCallback = new JavascriptIntCallback();
                        // The result arrives as JSON text, so a height of 2400 comes back as the
                        // string "2400".
                        view.EvaluateJavascript("document.body.scrollHeight", javascriptIntCallback);
                        int height = await javascriptIntCallback.Result;
                        // The element's height is changed on the main thread.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            _zenvariaWebView.HeightRequest = height;
                        });
                    }
                    
                    // Every finished page is reported as a successful navigation to a new page.
                    var args = new WebNavigatedEventArgs(WebNavigationEvent.NewPage, _zenvariaWebView.Source, url, WebNavigationResult.Success);
                    _zenvariaWebView.SendNavigated(args);
                }
            }

            /// <summary>
            /// Each link load is reported as Navigating first. Returning true from args.Cancel
            /// stops the WebView from loading it; false lets it load.
            /// </summary>
            public override bool ShouldOverrideUrlLoading(AWebView view, IWebResourceRequest request)
            {
                var args = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, _zenvariaWebView.Source, request.Url.ToString());
                _zenvariaWebView.SendNavigating(args);
                return args.Cancel;
            }

            /// <summary>
            /// Turns EvaluateJavascript's value callback into an awaitable Task&lt;int&gt;.
            /// </summary>
            private class JavascriptIntCallback : Java.Lang.Object, IValueCallback
            {
                readonly TaskCompletionSource<int> _source;

                public Task<int> Result => _source.Task;

                public JavascriptIntCallback()
                {
                    _source = new TaskCompletionSource<int>();
                }

                public void OnReceiveValue(Java.Lang.Object value)
                {
                    try
                    {
                        // A value that does not parse, such as "null", leaves 0, so the element's
                        // height becomes 0.
                        int.TryParse((string)value, out int intResult);
                        _source.SetResult(intResult);
                    }
                    catch (Exception exc)
                    {
                        _source.SetException(exc);
                    }
                }
            }
        }
    }
}
