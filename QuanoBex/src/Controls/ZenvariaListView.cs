/*
 * A ListView subclass whose empty constructor adds no behavior of its own.
 */
using Xamarin.Forms;

namespace QuanoBex.Controls
{
    public class ZenvariaListView : ListView
    {
        public ZenvariaListView()
        {
        }
    }
}
