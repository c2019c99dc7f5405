/*
 * Renders the checkbox control on Android as a Frame whose background is a custom drawable that
 * paints a filled, outlined rounded rectangle. When the first element attaches, the renderer
 * installs that drawable. The drawable renders into a cached bitmap sized to its bounds and draws
 * that bitmap on every Draw. Property changes on the frame repaint the cached bitmap in place and
 * invalidate it, while a change of size makes Draw build a new bitmap. Colours switch between the
 * checked and unchecked pairs according to IsChecked, and the corner radius is converted from dp
 * to pixels through the current activity.
 */
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using QuanoBex.Controls;
using Plugin.CurrentActivity;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AColor = Android.Graphics.Color;
using APaint = Android.Graphics.Paint;
using View = Android.Views.View;

[assembly: ExportRenderer(typeof(ZenvariaCheckbox), typeof(QuanoBex.Droid.Renderers.ZenvariaCheckboxRenderer))]

namespace QuanoBex.Droid.Renderers
{
    /// <summary>
    /// Keeps the base FrameRenderer behaviour and sets its own background drawable once the element
    /// attaches.
    /// </summary>
    public class ZenvariaCheckboxRenderer : FrameRenderer
    {
        public ZenvariaCheckboxRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Frame> e)
        {
            base.OnElementChanged(e);

            // Runs only on the first attach. When an old element is present, as when the renderer
            // is reused, the existing drawable is kept and neither update runs.
            if (e.NewElement != null && e.OldElement == null)
            {
                UpdateBackground();
                UpdateCornerRadius();
            }
        }

        void UpdateBackground()
        {
            // The drawable holds the element itself and subscribes to its property changes, so
            // later colour and radius changes reach it without a new drawable.
            this.SetBackground(new CheckboxDrawable(Element));
        }

        private void UpdateCornerRadius()
        {
            // The background drawable reads the corner radius when it draws, so it is redrawn
            // rather than replaced by a second one subscribed to the frame.
            Background?.InvalidateSelf();
        }

        class CheckboxDrawable : Drawable
        {
            /// <summary>
            /// Every drawing step reads IsChecked, the colours and CornerRadius from this field.
            /// </summary>
            readonly ZenvariaCheckbox _checkbox;
            bool _isDisposed;
            /// <summary>
            /// Cached rendering of the whole checkbox at the current bounds size. Draw rebuilds it
            /// when the size changes, FrameOnPropertyChanged clears and repaints it, and it is
            /// released in Dispose or when the bounds collapse to zero.
            /// </summary>
            Bitmap _normalBitmap;

            /// <summary>
            /// Pixel conversion uses the activity reported by the current-activity plugin rather
            /// than the renderer's context.
            /// </summary>
            Context CurrentContext => CrossCurrentActivity.Current.Activity;

            public CheckboxDrawable(Frame frame)
            {
                // The cast yields null for a Frame that is not a ZenvariaCheckbox, and drawing
                // would then fail on _checkbox.
                _checkbox = frame as ZenvariaCheckbox;
                // The handler is subscribed here and never removed.
                frame.PropertyChanged += FrameOnPropertyChanged;
            }

            /// <summary>
            /// Reports no state and OnStateChange returns false, so pressed or focused states never
            /// trigger a redraw.
            /// </summary>
            public override bool IsStateful => false;

            public override int Opacity => 0;

            public override void Draw(Canvas canvas)
            {
                // Check for size change
                var width = Bounds.Width();
                var height = Bounds.Height();
                // An empty area frees the cached bitmap and draws nothing. The next Draw with a
                // positive size builds a new one.
                if (width <= 0 || height <= 0)
                {
                    if (_normalBitmap != null)
                    {
                        _normalBitmap.Dispose();
                        _normalBitmap = null;
                    }

                    return;
                }

                // Build bitmap if needed
                if (_normalBitmap == null || _normalBitmap.Height != height || _normalBitmap.Width != width)
                {
                    if (_normalBitmap != null)
                    {
                        _normalBitmap.Dispose();
                        _normalBitmap = null;
                    }

                    // Built with pressed set to false, the only value any caller in this class
                    // passes.
                    _normalBitmap = CreateBitmap(false, width, height);
                }

                // Draw
                using (var paint = new APaint())
                    canvas.DrawBitmap(_normalBitmap, 0, 0, paint);
            }

            /// <summary>
            /// Alpha and colour filters applied to this drawable have no effect.
            /// </summary>
            public override void SetAlpha(int alpha)
            {
            }

            public override void SetColorFilter(ColorFilter cf)
            {
            }

            /// <summary>
            /// _isDisposed stops a second dispose from touching the bitmap again, and the base
            /// dispose runs either way.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (disposing && !_isDisposed)
                {
                    if (_normalBitmap != null)
                    {
                        _normalBitmap.Dispose();
                        _normalBitmap = null;
                    }

                    _isDisposed = true;
                }

                base.Dispose(disposing);
            }

            protected override bool OnStateChange(int[] state)
            {
                return false;
            }

            Bitmap CreateBitmap(bool pressed, int width, int height)
            {
                Bitmap bitmap;
                // ARGB_8888 keeps an alpha channel, so pixels outside the rounded corners stay
                // transparent.
                using (var config = Bitmap.Config.Argb8888)
                    bitmap = Bitmap.CreateBitmap(width, height, config);

                using (var canvas = new Canvas(bitmap))
                    DrawCanvas(canvas, width, height, pressed);
                return bitmap;
            }

            void DrawBackground(Canvas canvas, int width, int height, float cornerRadius, bool pressed)
            {
                using (var paint = new APaint { AntiAlias = true })
                using (var path = new Path())
                using (var direction = Path.Direction.Cw)
                using (var fillMode = Paint.Style.Fill)
                using (var rect = new RectF(0, 0, width, height))
                {
                    // ToPixels scales dp by the display density. For example, a radius of 5 at
                    // density 2 gives 10 pixels on both axes.
                    var radiusX = CurrentContext.ToPixels(cornerRadius);
                    var radiusY = CurrentContext.ToPixels(cornerRadius);
                    path.AddRoundRect(rect, radiusX, radiusY, direction);
                    // Checked uses CheckedBackgroundColor, and unchecked uses the frame's own
                    // BackgroundColor.
                    AColor backgroundColor = _checkbox.IsChecked
                        ? _checkbox.CheckedBackgroundColor.ToAndroid()
                        : _checkbox.BackgroundColor.ToAndroid();
                    paint.SetStyle(fillMode);
                    paint.Color = backgroundColor;
                    canvas.DrawPath(path, paint);
                }
            }

            void DrawOutline(Canvas canvas, int width, int height, float cornerRadius)
            {
                using (var paint = new APaint { AntiAlias = true })
                using (var path = new Path())
                using (var direction = Path.Direction.Cw)
                using (var style = Paint.Style.Stroke)
                using (var rect = new RectF(0, 0, width, height))
                {
                    var radiusX = CurrentContext.ToPixels(cornerRadius);
                    var radiusY = CurrentContext.ToPixels(cornerRadius);
                    path.AddRoundRect(rect, radiusX, radiusY, direction);
                    // The width is 1 pixel, not converted from dp, so the outline is one pixel
                    // wide at any density.
                    paint.StrokeWidth = 1;
                    paint.SetStyle(style);
                    // Checked uses CheckedOutlineColor, and unchecked uses the frame's
                    // BorderColor.
                    paint.Color = _checkbox.IsChecked ? _checkbox.CheckedOutlineColor.ToAndroid() : _checkbox.BorderColor.ToAndroid();
                    canvas.DrawPath(path, paint);
                }
            }

            void FrameOnPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                // Any of these properties repaints the whole bitmap, though the drawing itself
                // reads only IsChecked, the four colours and CornerRadius.
                if (
                    e.PropertyName == VisualElement.BackgroundColorProperty.PropertyName ||
                    e.PropertyName == ZenvariaCheckbox.CheckedBackgroundColorProperty.PropertyName ||
                    e.PropertyName == Frame.BorderColorProperty.PropertyName ||
                    e.PropertyName == ZenvariaCheckbox.CheckedOutlineColorProperty.PropertyName ||
                    e.PropertyName == ZenvariaCheckbox.IsCheckedProperty.PropertyName ||
                    e.PropertyName == ZenvariaCheckbox.TextProperty.PropertyName ||
                    e.PropertyName == ZenvariaCheckbox.TextColorProperty.PropertyName ||
                    e.PropertyName == ZenvariaCheckbox.CheckedTextColorProperty.PropertyName ||
                    e.PropertyName == ZenvariaCheckbox.FormattedTextProperty.PropertyName ||
                    e.PropertyName == ZenvariaCheckbox.FontAttributesProperty.PropertyName ||
                    e.PropertyName == ZenvariaCheckbox.FontFamilyProperty.PropertyName ||
                    e.PropertyName == ZenvariaCheckbox.FontSizeProperty.PropertyName ||
                    e.PropertyName == Frame.HasShadowProperty.PropertyName ||
                    e.PropertyName == ZenvariaCheckbox.HorizontalTextAlignmentProperty.PropertyName ||
                    e.PropertyName == ZenvariaCheckbox.LineBreakModeProperty.PropertyName ||
                    e.PropertyName == ZenvariaCheckbox.VerticalTextAlignmentProperty.PropertyName ||
                    e.PropertyName == Frame.CornerRadiusProperty.PropertyName)
                {

                    // Before the first Draw there is no bitmap to repaint. Draw will build one
                    // from the current values.
                    if (_normalBitmap == null)
                        return;

                    using (var canvas = new Canvas(_normalBitmap))
                    {
                        var width = Bounds.Width();
                        var height = Bounds.Height();

                        // Clearing first removes the old pixels, so the transparent corners do not
                        // keep the previous colours.
                        canvas.DrawColor(AColor.Black, PorterDuff.Mode.Clear);
                        DrawCanvas(canvas, width, height, false);
                    }

                    // Queues a redraw so the repainted bitmap reaches the screen.
                    InvalidateSelf();
                }
            }

            void DrawCanvas(Canvas canvas, int width, int height, bool pressed)
            {
                float cornerRadius = _checkbox.CornerRadius;

                // A radius of -1 is replaced by 5, so such a frame gets a 5 dp radius. Other
                // values, including 0, are used as given.
                if (cornerRadius == -1)
                    cornerRadius = 5;

                // The fill is drawn first so that the outline is stroked on top of it.
                DrawBackground(canvas, width, height, cornerRadius, pressed);
                DrawOutline(canvas, width, height, cornerRadius);
            }
        }
    }
}
