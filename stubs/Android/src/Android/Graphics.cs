// Stand-in for Mono.Android's Android.Graphics namespaces: the members the app's code calls. Plain: there is
// no screen, so a canvas keeps nothing that is drawn on it; shapes and colours keep their values.
namespace Android.Graphics
{
    public struct Color
    {
        readonly int _argb;
        public Color(int argb) { _argb = argb; }
        public byte A => (byte)(_argb >> 24);
        public byte R => (byte)(_argb >> 16);
        public byte G => (byte)(_argb >> 8);
        public byte B => (byte)_argb;
        public static Color Argb(int a, int r, int g, int b) => new Color((a & 0xff) << 24 | (r & 0xff) << 16 | (g & 0xff) << 8 | (b & 0xff));
        public static Color Transparent => new Color(0);
        public static Color Black => Argb(255, 0, 0, 0);
        public static implicit operator int(Color c) => c._argb;
        public override string ToString() => $"#{_argb:X8}";
    }

    [System.Flags]
    public enum PaintFlags { AntiAlias = 1 }

    public class Paint : Java.Lang.Object
    {
        public bool AntiAlias { get; set; }
        public PaintFlags Flags { get; set; }
        public Color Color { get; set; }
        public float StrokeWidth { get; set; }
        public float StrokeMiter { get; set; }
        public Style PaintStyle { get; private set; } = Style.Fill;
        public void SetStyle(Style style) => PaintStyle = style;
        public void Reset() { AntiAlias = false; Flags = 0; Color = default; StrokeWidth = 0; StrokeMiter = 4; PaintStyle = Style.Fill; }

        public sealed class Style : Java.Lang.Object
        {
            Style() { }
            public static readonly Style Fill = new Style();
            public static readonly Style Stroke = new Style();
        }
    }

    public class Path : Java.Lang.Object
    {
        public void Reset() { }
        public void MoveTo(float x, float y) { }
        public void LineTo(float x, float y) { }
        public void Close() { }
        public void SetFillType(FillType type) { }
        public void AddRoundRect(RectF rect, float rx, float ry, Direction dir) { }

        public sealed class Direction : Java.Lang.Object
        {
            Direction() { }
            public static readonly Direction Cw = new Direction();
        }

        public sealed class FillType : Java.Lang.Object
        {
            FillType() { }
            public static readonly FillType EvenOdd = new FillType();
        }
    }

    public class RectF : Java.Lang.Object
    {
        public RectF() { }
        public RectF(float left, float top, float right, float bottom) { Set(left, top, right, bottom); }
        public float Left, Top, Right, Bottom;
        public void Set(float left, float top, float right, float bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public void Set(RectF src) => Set(src.Left, src.Top, src.Right, src.Bottom);
        public float Width() => Right - Left;
        public float Height() => Bottom - Top;
        public float CenterX() => (Left + Right) / 2;
        public float CenterY() => (Top + Bottom) / 2;
        public override bool Equals(object obj) => obj is RectF r && r.Left == Left && r.Top == Top && r.Right == Right && r.Bottom == Bottom;
        public override int GetHashCode() => System.HashCode.Combine(Left, Top, Right, Bottom);
    }

    public class Rect : Java.Lang.Object
    {
        public Rect(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public int Left, Top, Right, Bottom;
        public int Width() => Right - Left;
        public int Height() => Bottom - Top;
    }

    public class Bitmap : Java.Lang.Object
    {
        Bitmap(int width, int height) { Width = width; Height = height; }
        public int Width { get; }
        public int Height { get; }
        /// <summary>
        /// Any size is taken and config is ignored; Android throws IllegalArgumentException for a
        /// width or height of zero or less.
        /// </summary>
        public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap(width, height);

        public sealed class Config : Java.Lang.Object
        {
            Config() { }
            public static readonly Config Argb8888 = new Config();
        }
    }

    public static class BitmapFactory
    {
        /// <summary>Resources are placeholders here: every drawable decodes to a 72x72 bitmap.</summary>
        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id) => Bitmap.CreateBitmap(72, 72, Bitmap.Config.Argb8888);
    }

    public class ColorFilter : Java.Lang.Object { }

    public class PorterDuff : Java.Lang.Object
    {
        public sealed class Mode : Java.Lang.Object
        {
            Mode() { }
            public static readonly Mode Clear = new Mode();
        }
    }

    public class Canvas : Java.Lang.Object
    {
        int _saves;
        public Canvas(Bitmap bitmap) { }
        public int Save() => ++_saves;
        /// <summary>
        /// More restores than saves just go negative here; Android throws IllegalStateException on
        /// that underflow.
        /// </summary>
        public void Restore() => _saves--;
        public void Translate(float dx, float dy) { }
        public void Scale(float sx, float sy) { }
        public void DrawPath(Path path, Paint paint) { }
        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint) { }
        public void DrawColor(Color color, PorterDuff.Mode mode) { }
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        public Rect Bounds { get; set; } = new Rect(0, 0, 0, 0);
        public virtual bool IsStateful => false;
        public abstract int Opacity { get; }
        public abstract void Draw(Canvas canvas);
        public abstract void SetAlpha(int alpha);
        public abstract void SetColorFilter(ColorFilter colorFilter);
        protected virtual bool OnStateChange(int[] state) => false;
        public void InvalidateSelf() { }
    }

    public abstract class ShapeDrawable : Drawable { }

    /// <summary>A drawable from the app's resources, by id (a 24dp square).</summary>
    internal sealed class ResourceDrawable : Drawable
    {
        public ResourceDrawable(int id) { Id = id; Bounds = new Rect(0, 0, 72, 72); }
        public int Id { get; }
        public override int Opacity => 0;
        public override void Draw(Canvas canvas) { }
        public override void SetAlpha(int alpha) { }
        public override void SetColorFilter(ColorFilter colorFilter) { }
    }
}
