/*
 * A carousel view that hides both its horizontal and vertical scroll bars.
 */
using Xamarin.Forms;

namespace QuanoBex.Controls
{
    public class ZenvariaCarouselView : CarouselView
    {
        public ZenvariaCarouselView()
        {
            HorizontalScrollBarVisibility = ScrollBarVisibility.Never;
            VerticalScrollBarVisibility = ScrollBarVisibility.Never;
        }
    }
}
