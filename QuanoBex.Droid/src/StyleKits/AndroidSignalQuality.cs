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
            // The canvas is the view's own, so the target starts at 0,0 and spans the view's size,
            // wherever the view sits in its parent.
            SignalQualityStyleKit.DrawSignalCanvas(canvas, new RectF(0, 0, Right - Left, Bottom - Top), SignalQualityStyleKit.ResizingBehavior.AspectFit, BarValue);
        }
    }
}
