/*
 * A picker that, on iOS, commits a selection only when the user finishes picking, rather than on
 * each scroll step.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace QuanoBex.Controls
{
    public class ZenvariaPicker : Xamarin.Forms.Picker
    {
        public ZenvariaPicker()
        {
            this.On<iOS>().SetUpdateMode(UpdateMode.WhenFinished);
        }
    }
}
