/*
 * Draws a horizontal progress bar onto an Android canvas. The bar is designed on a 290 by 16 unit
 * frame and scaled into a target rectangle. DrawStatusBar maps the design frame through
 * ResizingBehaviorApply. It then paints a light rounded track, a rounded fill up to a width
 * derived from progress and maxValue, and a narrow full-height marker at the fill's end. The
 * paint, paths and rectangles come from a static cache shared by all calls and are reset before
 * use.
 */
using Android.Graphics;
using System;

namespace QuanoBex.Droid.StyleKits.StatusBar
{
    public class StatusBarStyleKit
    {
        /// <summary>
        /// Draws at the design size of 290 by 16 units.
        /// </summary>
        public static void DrawStatusBar(Canvas canvas, float maxValue, float progress, Color barColor)
        {
            DrawStatusBar(canvas, new RectF(0, 0, 290, 16), StatusBarStyleKit.ResizingBehavior.AspectFit, maxValue,  progress, barColor);
        }

        public static void DrawStatusBar(Canvas canvas, RectF targetFrame, StatusBarStyleKit.ResizingBehavior resizing, float maxValue, float progress, Color barColor)
        {
            var cachePaint = CacheForStatusBar.Paint;
            var backgroundColor = (int)Android.Graphics.Color.Argb(255, 240, 243, 247);
            // Fill width in design units, with progress counted from 0. For example, maxValue 10
            // and progress 4 give 287 × 5 / 10 = 143.5. The marker then starts at 141.6 and runs 2
            // units to 143.6.
            var workingWidth = 287 * (progress + 1) / maxValue;
            var locatorPosition = workingWidth - 1.9f;

            canvas.Save();
            RectF resizedFrame = CacheForStatusBar.ResizedFrame;
            StatusBarStyleKit.ResizingBehaviorApply(resizing, CacheForStatusBar.OriginalFrame, targetFrame, resizedFrame);
            canvas.Translate(resizedFrame.Left, resizedFrame.Top);
            // Maps design units to the resized frame, so all coordinates below are in the 290 by
            // 16 design space.
            canvas.Scale(resizedFrame.Width() / 290, resizedFrame.Height() / 16);

            RectF backgroundRect = CacheForStatusBar.BackgroundRect;
            // The track runs from y 2 to 14 with a corner radius of 2, leaving room above and
            // below for the taller marker.
            backgroundRect.Set(0, 2, 290, 14);

            Path backgroundPath = CacheForStatusBar.BackgroundPath;
            backgroundPath.Reset();
            backgroundPath.AddRoundRect(backgroundRect, 2, 2, Path.Direction.Cw);

            cachePaint.Reset();
            cachePaint.Flags = PaintFlags.AntiAlias;
            cachePaint.SetStyle(Paint.Style.Fill);
            cachePaint.Color = new Android.Graphics.Color(backgroundColor);
            canvas.DrawPath(backgroundPath, cachePaint);

            RectF loadingBarRect = CacheForStatusBar.LoadingBarRect;
            loadingBarRect.Set(0, 2, workingWidth, 14);

            Path loadingBarPath = CacheForStatusBar.LoadingBarPath;
            loadingBarPath.Reset();
            loadingBarPath.AddRoundRect(loadingBarRect, 2, 2, Path.Direction.Cw);

            cachePaint.Reset();
            cachePaint.Flags = PaintFlags.AntiAlias;
            cachePaint.SetStyle(Paint.Style.Fill);
            // The Android Color is converted to its packed ARGB int and back, so barColor keeps
            // its alpha.
            cachePaint.Color = new Android.Graphics.Color((int)barColor);
            canvas.DrawPath(loadingBarPath, cachePaint);

            RectF rectangleRect = CacheForStatusBar.RectangleRect;
            // The marker spans the full 16-unit height, while the track and fill use only y 2 to
            // 14.
            rectangleRect.Set(locatorPosition, 0f, locatorPosition + 2, 16);

            Path rectanglePath = CacheForStatusBar.RectanglePath;
            rectanglePath.Reset();
            rectanglePath.MoveTo(rectangleRect.Left, rectangleRect.Top);
            rectanglePath.LineTo(rectangleRect.Right, rectangleRect.Top);
            rectanglePath.LineTo(rectangleRect.Right, rectangleRect.Bottom);
            rectanglePath.LineTo(rectangleRect.Left, rectangleRect.Bottom);
            rectanglePath.Close();

            cachePaint.Reset();
            cachePaint.Flags = PaintFlags.AntiAlias;
            cachePaint.SetStyle(Paint.Style.Fill);
            cachePaint.Color = new Android.Graphics.Color((int)barColor);
            canvas.DrawPath(rectanglePath, cachePaint);

            canvas.Restore();
        }

        /// <summary>
        /// Stretch uses the target as it is, and Center keeps the design size. AspectFit and
        /// AspectFill scale uniformly by the smaller or larger ratio and centre the result in the
        /// target. For example, 290 by 16 in a 580 by 16 target gives ratios 2 and 1, so AspectFit
        /// keeps 290 by 16, centred from x 145 to 435.
        /// </summary>
        public static void ResizingBehaviorApply(StatusBarStyleKit.ResizingBehavior behavior, RectF rect, RectF target, RectF result)
        {
            if (rect.Equals(target) || target == null)
            {
                result.Set(rect);
                return;
            }

            if (behavior == StatusBarStyleKit.ResizingBehavior.Stretch)
            {
                result.Set(target);
                return;
            }

            float xRatio = Math.Abs(target.Width() / rect.Width());
            float yRatio = Math.Abs(target.Height() / rect.Height());
            float scale = 0.0f;

            switch (behavior)
            {
                case StatusBarStyleKit.ResizingBehavior.AspectFit:
                    scale = Math.Min(xRatio, yRatio);
                    break;
                case StatusBarStyleKit.ResizingBehavior.AspectFill:
                    scale = Math.Max(xRatio, yRatio);
                    break;
                case StatusBarStyleKit.ResizingBehavior.Center:
                    scale = 1.0f;
                    break;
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
        /// Reused by every call. DrawStatusBar resets each path and sets each rectangle before
        /// drawing with it.
        /// </summary>
        static class CacheForStatusBar
        {
            internal static Paint Paint = new Paint();
            internal static RectF OriginalFrame = new RectF(0, 0, 290, 16);
            internal static RectF ResizedFrame = new RectF();
            internal static RectF BackgroundRect = new RectF();
            internal static Path BackgroundPath = new Path();
            internal static RectF LoadingBarRect = new RectF();
            internal static Path LoadingBarPath = new Path();
            internal static RectF RectangleRect = new RectF();
            internal static Path RectanglePath = new Path();
        }
    }
}
