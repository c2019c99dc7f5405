/*
 * Shared-side handle that resolves to the platform effect registered as
 * QuanoBex.ShowHidePasswordEntryEffect.
 */
using Xamarin.Forms;

namespace QuanoBex.Effects
{
    public class ShowHidePasswordEntryEffect : RoutingEffect
    {
        public ShowHidePasswordEntryEffect() : base("QuanoBex.ShowHidePasswordEntryEffect")
        {
        }
    }
}
