/*
 * A TextView that draws itself as a progress bar through StatusBarStyleKit instead of drawing its
 * text, using the view's own size as the target. Each property setter stores its value and
 * invalidates the view, so the next OnDraw uses the current maximum, progress and colour.
 */
using Android.Graphics;
using Android.Content;
using Android.Widget;

namespace QuanoBex.Droid.StyleKits.StatusBar
{
    public class AndroidStatusBar : TextView
    {
        private Color _color;
        private int _maxValue;
        private int _progress;

        public AndroidStatusBar(Context context) : base(context)
        {

        }

        public int MaxValue
        {
            get { return _maxValue; }
            set
            {
                _maxValue = value;
                Invalidate();
            }
        }

        public int Progress
        {
            get { return _progress; }
            set
            {
                _progress = value;
                // The progress is also stored as the view's text, though OnDraw does not draw it.
                Text = System.Convert.ToString(_progress);
                Invalidate();
            }
        }

        public Color BarColor
        {
            get { return _color; }
            set
            {
                _color = value;
                Invalidate();
            }
        }

        protected override void OnDraw(Canvas canvas)
        {
            StatusBarStyleKit.DrawStatusBar(canvas, new RectF(0, 0, Right - Left, Bottom - Top), StatusBarStyleKit.ResizingBehavior.AspectFit, MaxValue, Progress, BarColor);
        }
    }
}
