/*
 * Shared-side handle that resolves to the Android effect registered as
 * QuanoBex.ClearBackgroundButtonEffect.
 */
using Xamarin.Forms;

namespace QuanoBex.Effects
{
    public class ClearBackgroundButtonEffect : RoutingEffect
    {
        public ClearBackgroundButtonEffect() : base("QuanoBex.ClearBackgroundButtonEffect")
        {
        }
    }
}
