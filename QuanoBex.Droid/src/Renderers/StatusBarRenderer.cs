/*
 * Shows the Forms StatusBar control as a native AndroidStatusBar and mirrors its maximum, progress
 * and bar color. All three are copied when an element is attached. After that, each one is copied
 * on its own when the element reports that property changed.
 */
using System.ComponentModel;
using QuanoBex.Controls;
using QuanoBex.Droid.StyleKits.StatusBar;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(StatusBar), typeof(QuanoBex.Droid.Renderers.StatusBarRenderer))]
namespace QuanoBex.Droid.Renderers
{
    public class StatusBarRenderer : ViewRenderer<StatusBar, AndroidStatusBar>
    {
        public StatusBarRenderer(Android.Content.Context context) : base(context)
        {
        }
        protected override void OnElementChanged(ElementChangedEventArgs<StatusBar> e)
        {
            base.OnElementChanged(e);
            // The native control is created only once and takes a later element's values (a reused
            // renderer). Later changes reach it through OnElementPropertyChanged.
            if (Control == null && e.NewElement != null)
            {
                var control = new AndroidStatusBar(this.Context)
                {
                    MaxValue = e.NewElement.MaxValue,
                    Progress = e.NewElement.Progress,
                    BarColor = e.NewElement.BarColor.ToAndroid()
                };
                SetNativeControl(control);
            }
            else if (e.NewElement != null)
            {
                Control.MaxValue = e.NewElement.MaxValue;
                Control.Progress = e.NewElement.Progress;
                Control.BarColor = e.NewElement.BarColor.ToAndroid();
            }
        }
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Each change updates only its matching native property. Changes to other properties
            // go straight to the base renderer.
            if (e.PropertyName == StatusBar.MaxValueProperty.PropertyName)
            {
                Control.MaxValue = Element.MaxValue;
            }
            else if (e.PropertyName == StatusBar.ProgressProperty.PropertyName)
            {
                Control.Progress = Element.Progress;
            }
            else if (e.PropertyName == StatusBar.BarColorProperty.PropertyName)
            {
                Control.BarColor = Element.BarColor.ToAndroid();
            }
            base.OnElementPropertyChanged(sender, e);
        }
    }
}
