/*
 * Extends the Xamarin.Forms WebView with bindable properties so that bindings can feed it markup
 * and a string callback. Assigning HtmlContent triggers a static handler that swaps the page
 * source. InvokeAction lets callers pass a string on to the bound callback.
 */
using System;
using Xamarin.Forms;

namespace QuanoBex.Controls
{
    public class ZenvariaWebView : WebView
    {
        /// <summary>
        /// Registers the change handler, so each new value, including null, rebuilds Source;
        /// reading HtmlContent never touches the page.
        /// </summary>
        public static readonly BindableProperty HtmlContentProperty = BindableProperty.Create(
            "HtmlContent",
            typeof(string),
            typeof(ZenvariaWebView),
            default(string),
            BindingMode.Default,
            null, HtmlContentPropertyChanged
            );

        public string HtmlContent
        {
            get { return (string)GetValue(HtmlContentProperty); }
            set { SetValue(HtmlContentProperty, value); }
        }

        /// <summary>
        /// No change handler is registered, so toggling this has no effect within this class; the
        /// value is only stored for whatever reads the property.
        /// </summary>
        public static readonly BindableProperty FixedScrollHeightProperty = BindableProperty.Create(
            "FixedScrollHeight",
            typeof(bool),
            typeof(ZenvariaWebView),
            false,
            BindingMode.Default,
            null, null
            );

        public bool FixedScrollHeight
        {
            get { return (bool)GetValue(FixedScrollHeightProperty); }
            set { SetValue(FixedScrollHeightProperty, value); }
        }

        /// <summary>
        /// Holds a delegate rather than data; OneWay means the view never pushes a value back to
        /// the binding source.
        /// </summary>
        public static readonly BindableProperty ResponseCallbackProperty =
            BindableProperty.Create(
                propertyName: nameof(ResponseCallback),
                returnType: typeof(Action<string>),
                declaringType: typeof(ZenvariaWebView),
                propertyChanged: null,
                defaultBindingMode: BindingMode.OneWay
            );

        public Action<string> ResponseCallback
        {
            get { return (Action<string>)GetValue(ResponseCallbackProperty); }
            set { SetValue(ResponseCallbackProperty, value); }
        }

        public static readonly BindableProperty AppBuildNumberProperty =
            BindableProperty.Create(
                propertyName: nameof(AppBuildNumber),
                returnType: typeof(string),
                declaringType: typeof(ZenvariaWebView),
                defaultBindingMode: BindingMode.OneWay,
                defaultValue: "212665"
            );

        public string AppBuildNumber
        {
            get { return (string)GetValue(AppBuildNumberProperty); }
            set { SetValue(AppBuildNumberProperty, value); }
        }

        /// <summary>
        /// Wraps the raw string in a new HtmlWebViewSource each time, replacing whatever URL or
        /// markup was loaded before.
        /// </summary>
        private static void HtmlContentPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            ((ZenvariaWebView)bindable).Source = new HtmlWebViewSource() { Html = (string)newvalue };
        }

        /// <summary>
        /// Silently drops the call when no callback is bound or data is null, so callers need no
        /// null checks; an empty string still reaches the callback.
        /// </summary>
        public void InvokeAction(string data)
        {
            if (ResponseCallback == null || data == null)
            {
                return;
            }
            ResponseCallback.Invoke(data);
        }
    }
}
