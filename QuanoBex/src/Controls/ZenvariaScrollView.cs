/*
 * A ScrollView subclass whose empty constructor adds nothing beyond the base.
 */
using Xamarin.Forms;

namespace QuanoBex.Controls
{
    public class ZenvariaScrollView : ScrollView
    {
        public ZenvariaScrollView()
        {

        }
    }
}
