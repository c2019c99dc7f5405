using Android.Graphics;
using Android.Content;
using Android.Widget;

namespace QuanoBex.Droid.StyleKits
{
    /// <summary>
    /// Draws the four-bar signal indicator in place of text; setting BarValue also writes the
    /// number into Text and requests a redraw.
    /// </summary>
    public class AndroidSignalQuality : TextView
    {
        private int _barValue;

        public AndroidSignalQuality(Context context) : base(context)
        {

        }

        public int BarValue { 
            get { return _barValue; }
            set
            {
                _barValue = value;
                Text = System.Convert.ToString(_barValue);
                Invalidate();
            }
        }

        protected override void OnDraw(Canvas canvas)
        {
            // The view's own Left/Top/Right/Bottom are passed as the target, so the drawing is
            // placed by the view's position in its parent.
            SignalQualityStyleKit.DrawSignalCanvas(canvas, new RectF(Left, Top, Right, Bottom), SignalQualityStyleKit.ResizingBehavior.AspectFit, BarValue);
        }
    }
}
