/*
 * Registers the Android clear-background effect under the group QuanoBex and the name
 * ClearBackgroundButtonEffect, which the shared RoutingEffect joins into its id. Attaching paints
 * the native control transparent.
 */
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ResolutionGroupName("QuanoBex")]
[assembly: ExportEffect(typeof(QuanoBex.Droid.Effects.ClearBackgroundButtonEffect), "ClearBackgroundButtonEffect")]

namespace QuanoBex.Droid.Effects
{
    /// <summary>
    /// Makes the native control's background transparent when the effect is attached.
    /// </summary>
    public class ClearBackgroundButtonEffect :PlatformEffect
    {
        protected override void OnAttached()
        {
            if(Control != null)
            {
                Control.SetBackgroundColor(Color.Transparent.ToAndroid());
            }
        }

        /// <summary>
        /// Nothing is restored on detach, so the background stays transparent.
        /// </summary>
        protected override void OnDetached()
        {
        }
    }
}
