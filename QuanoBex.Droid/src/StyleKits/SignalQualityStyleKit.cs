/*
 * Draws a four-bar signal strength icon onto an Android canvas. The icon is designed on a 24 by 18
 * unit frame and scaled into any target rectangle. DrawSignalCanvas maps the design frame to the
 * target through ResizingBehaviorApply, fills each bar or leaves it transparent according to the
 * value, and strokes every bar's outline. The paths, rectangles and paint live in a static cache
 * shared by all calls, so each call resets them before use.
 */
using Android.Graphics;
using System;

namespace QuanoBex.Droid.StyleKits
{
    public class SignalQualityStyleKit
    {
        

        /// <summary>
        /// Uses the design size itself as the target, so the icon is drawn at 24 by 18 units.
        /// </summary>
        public static void DrawSignalCanvas(Canvas canvas, float value)
        {
            DrawSignalCanvas(canvas, new RectF(0, 0, 24, 18), SignalQualityStyleKit.ResizingBehavior.AspectFit, value);
        }

        public static void DrawSignalCanvas(Canvas canvas, RectF targetFrame, SignalQualityStyleKit.ResizingBehavior resizing, float value)
        {
            var cachePaint = CacheForSignalCanvas.Paint;
            var secondaryColor = (int)Android.Graphics.Color.Argb(255, 47, 63, 75);
            var transparentColor = (int)Android.Graphics.Color.Argb(0, 255, 255, 255);
            // Each bar is either filled in the secondary colour or left transparent. The shortest
            // bar fills when value > 0, the second at 2 or more, the third at 3 or more, and the
            // tallest only above 3. For example, 2.5 fills the two short bars, 3 fills three, and
            // 4 fills all four.
            var tallestBarColor = value > 3 ? secondaryColor : transparentColor;
            var shortestBarColor = value > 0 ? secondaryColor : transparentColor;
            var secondBarColor = value >= 2 ? secondaryColor : transparentColor;
            var thirdBarColor = value >= 3 ? secondaryColor : transparentColor;

            // This outer Save is matched by the final Restore, so the translate and scale do not
            // leak into the caller's canvas.
            canvas.Save();
            RectF resizedFrame = CacheForSignalCanvas.ResizedFrame;
            SignalQualityStyleKit.ResizingBehaviorApply(resizing, CacheForSignalCanvas.OriginalFrame, targetFrame, resizedFrame);
            canvas.Translate(resizedFrame.Left, resizedFrame.Top);
            // Maps design units onto the resized frame. For example, a 48 by 36 frame gives a
            // scale of 2 on both axes, so every bar coordinate below is doubled.
            canvas.Scale(resizedFrame.Width() / 24, resizedFrame.Height() / 18);

            // The tallest bar spans x 19.75 to 23.75 and y 0.75 to 16.75 in design units.
            CacheForSignalCanvas.BezierRect.Set(19.75f, 0.75f, 23.75f, 16.75f);
            var bezierPath = CacheForSignalCanvas.BezierPath;
            bezierPath.Reset();
            bezierPath.MoveTo(19.75f, 0.75f);
            bezierPath.LineTo(23.75f, 0.75f);
            bezierPath.LineTo(23.75f, 16.75f);
            bezierPath.LineTo(19.75f, 16.75f);
            bezierPath.LineTo(19.75f, 0.75f);
            bezierPath.Close();
            // The shared paint is reset before each use so that stroke settings from the previous
            // bar do not carry into this fill.
            cachePaint.Reset();
            cachePaint.Flags = PaintFlags.AntiAlias;
            bezierPath.SetFillType(Path.FillType.EvenOdd);
            cachePaint.SetStyle(Paint.Style.Fill);
            cachePaint.Color = new Android.Graphics.Color(tallestBarColor);
            canvas.DrawPath(bezierPath, cachePaint);

            // The outline is always stroked in the secondary colour, so an unfilled bar still
            // shows as an empty box.
            cachePaint.Reset();
            cachePaint.Flags = PaintFlags.AntiAlias;
            cachePaint.StrokeWidth = 0.5f;
            cachePaint.StrokeMiter = 10;
            
            canvas.Save();
            cachePaint.SetStyle(Paint.Style.Stroke);
            cachePaint.Color = new Android.Graphics.Color(secondaryColor);
            canvas.DrawPath(bezierPath, cachePaint);
            canvas.Restore();

            // The bars step down from right to left: x 13 to 17 starting at y 5, x 7 to 11
            // starting at y 9, and x 1 to 5 starting at y 13, all ending at y 17.
            CacheForSignalCanvas.Bezier2Rect.Set(13, 5, 17, 17);
            var bezier2Path = CacheForSignalCanvas.Bezier2Path;
            bezier2Path.Reset();
            bezier2Path.MoveTo(13, 5);
            bezier2Path.LineTo(17, 5);
            bezier2Path.LineTo(17, 17);
            bezier2Path.LineTo(13, 17);
            bezier2Path.LineTo(13, 5);
            bezier2Path.Close();
            cachePaint.Reset();
            cachePaint.Flags = PaintFlags.AntiAlias;
            cachePaint.SetStyle(Paint.Style.Fill);
            cachePaint.Color = new Android.Graphics.Color(thirdBarColor);
            canvas.DrawPath(bezier2Path, cachePaint);

            cachePaint.Reset();
            cachePaint.Flags = PaintFlags.AntiAlias;
            cachePaint.StrokeWidth = 0.5f;
            cachePaint.StrokeMiter = 10;

            canvas.Save();
            cachePaint.SetStyle(Paint.Style.Stroke);
            cachePaint.Color = new Android.Graphics.Color(secondaryColor);
            canvas.DrawPath(bezier2Path, cachePaint);
            canvas.Restore();

            CacheForSignalCanvas.Bezier3Rect.Set(7, 9, 11, 17);
            var bezier3Path = CacheForSignalCanvas.Bezier3Path;
            bezier3Path.Reset();
            bezier3Path.MoveTo(7, 9);
            bezier3Path.LineTo(11, 9);
            bezier3Path.LineTo(11, 17);
            bezier3Path.LineTo(7, 17);
            bezier3Path.LineTo(7, 9);
            bezier3Path.Close();
            cachePaint.Reset();
            cachePaint.Flags = PaintFlags.AntiAlias;
            cachePaint.SetStyle(Paint.Style.Fill);
            cachePaint.Color = new Android.Graphics.Color(secondBarColor);
            canvas.DrawPath(bezier3Path, cachePaint);

            cachePaint.Reset();
            cachePaint.Flags = PaintFlags.AntiAlias;
            cachePaint.StrokeWidth = 0.5f;
            cachePaint.StrokeMiter = 10;

            canvas.Save();
            cachePaint.SetStyle(Paint.Style.Stroke);
            cachePaint.Color = new Android.Graphics.Color(secondaryColor);
            canvas.DrawPath(bezier3Path, cachePaint);
            canvas.Restore();

            CacheForSignalCanvas.Bezier4Rect.Set(1, 13, 5, 17);
            var bezier4Path = CacheForSignalCanvas.Bezier4Path;
            bezier4Path.Reset();
            bezier4Path.MoveTo(1, 13);
            bezier4Path.LineTo(5, 13);
            bezier4Path.LineTo(5, 17);
            bezier4Path.LineTo(1, 17);
            bezier4Path.LineTo(1, 13);
            bezier4Path.Close();
            cachePaint.Reset();
            cachePaint.Flags = PaintFlags.AntiAlias;
            cachePaint.SetStyle(Paint.Style.Fill);
            cachePaint.Color = new Android.Graphics.Color(shortestBarColor);
            canvas.DrawPath(bezier4Path, cachePaint);

            cachePaint.Reset();
            cachePaint.Flags = PaintFlags.AntiAlias;
            cachePaint.StrokeWidth = 0.5f;
            cachePaint.StrokeMiter = 10;

            canvas.Save();
            cachePaint.SetStyle(Paint.Style.Stroke);
            cachePaint.Color = new Android.Graphics.Color(secondaryColor);
            canvas.DrawPath(bezier4Path, cachePaint);
            canvas.Restore();

            canvas.Restore();
        }

        /// <summary>
        /// Works out where the design rectangle lands inside the target for the chosen behaviour.
        /// The answer is written into result rather than returned, so the caller can pass a cached
        /// rectangle.
        /// </summary>
        public static void ResizingBehaviorApply(SignalQualityStyleKit.ResizingBehavior behavior, RectF rect, RectF target, RectF result)
        {
            // A null target, or one equal to the design rectangle, gives the design rectangle
            // unchanged.
            if (rect.Equals(target) || target == null)
            {
                result.Set(rect);
                return;
            }

            // Stretch takes the target as it is and ignores the aspect ratio.
            if (behavior == SignalQualityStyleKit.ResizingBehavior.Stretch)
            {
                result.Set(target);
                return;
            }

            // AspectFit example: a 24 by 18 design in a 48 by 18 target gives ratios 2 and 1, so
            // the scale is 1 and the result is 24 by 18, centred from x 12 to 36.
            float xRatio = Math.Abs(target.Width() / rect.Width());
            float yRatio = Math.Abs(target.Height() / rect.Height());
            float scale = 0.0f;

            switch (behavior)
            {
                case SignalQualityStyleKit.ResizingBehavior.AspectFit:
                    scale = Math.Min(xRatio, yRatio);
                    break;
                case SignalQualityStyleKit.ResizingBehavior.AspectFill:
                    scale = Math.Max(xRatio, yRatio);
                    break;
                case SignalQualityStyleKit.ResizingBehavior.Center:
                    // Center keeps the design size whatever the target's size.
                    scale = 1.0f;
                    break;
                // A value outside the enum leaves scale at 0, giving an empty rectangle at the
                // target's centre.
                default:
                    break;
            }

            float newWidth = Math.Abs(rect.Width() * scale);
            float newHeight = Math.Abs(rect.Height() * scale);
            result.Set(target.CenterX() - newWidth / 2,
                               target.CenterY() - newHeight / 2,
                               target.CenterX() + newWidth / 2,
                               target.CenterY() + newHeight / 2);
        }

        public enum ResizingBehavior
        {
            AspectFit,
            AspectFill,
            Stretch,
            Center
        }

        /// <summary>
        /// Shared static objects reused by every draw call. The drawing code resets or sets them
        /// before reading.
        /// </summary>
        static class CacheForSignalCanvas
        {
            public static Paint Paint = new Paint();
            public static RectF OriginalFrame = new RectF(0, 0, 24, 18);
            public static RectF ResizedFrame = new RectF();
            public static RectF BezierRect = new RectF();
            public static Path BezierPath = new Path();
            public static RectF Bezier2Rect = new RectF();
            public static Path Bezier2Path = new Path();
            public static RectF Bezier3Rect = new RectF();
            public static Path Bezier3Path = new Path();
            public static RectF Bezier4Rect = new RectF();
            public static Path Bezier4Path = new Path();
        }
    }
}
