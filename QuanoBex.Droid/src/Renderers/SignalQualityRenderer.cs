/*
 * Shows the Forms SignalQuality control as a native AndroidSignalQuality view and keeps its bar
 * value in step. The value is copied when an element is attached and again whenever the element
 * reports a BarValue change.
 */
using QuanoBex.Controls;
using QuanoBex.Droid.StyleKits;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(SignalQuality), typeof(QuanoBex.Droid.Renderers.SignalQualityRenderer))]
namespace QuanoBex.Droid.Renderers
{
    public class SignalQualityRenderer : ViewRenderer<SignalQuality, AndroidSignalQuality>
    {
        public SignalQualityRenderer(Android.Content.Context context) : base(context)
        {
        }
        protected override void OnElementChanged(ElementChangedEventArgs<SignalQuality> e)
        {
            base.OnElementChanged(e);
            // The native control is created only once, for the first element that is not null; a
            // later element (a reused renderer) gives it its own value.
            if (Control == null && e.NewElement != null)
            {
                var control = new AndroidSignalQuality(this.Context)
                {
                    BarValue = e.NewElement.BarValue
                };
                SetNativeControl(control);
            }
            else if (e.NewElement != null)
            {
                Control.BarValue = e.NewElement.BarValue;
            }
        }
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only BarValue is forwarded to the native view. Every property change, including this
            // one, is still passed on to the base renderer afterward.
            if (e.PropertyName == SignalQuality.BarValueProperty.PropertyName)
            {
                Control.BarValue = Element.BarValue;
            }
            base.OnElementPropertyChanged(sender, e);
        }
    }
}
