/*
 * Applies optional left and right padding from the entry control to the native Android text field
 * when the renderer gets its element. Each side given in dp is converted to pixels and rounded. A
 * side without a value, as well as the top and bottom, keeps the native padding.
 */
using Android.Content;
using QuanoBex.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ZenvariaTextEntry), typeof(QuanoBex.Droid.Renderers.ZenvariaTextEntryRenderer))]

namespace QuanoBex.Droid.Renderers
{
    public class ZenvariaTextEntryRenderer : EntryRenderer
    {
        public ZenvariaTextEntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (Control == null)
            {
                return;
            }

            var zenvariaTextEntry = (ZenvariaTextEntry)Element;

            UpdatePadding(zenvariaTextEntry);
        }

        void UpdatePadding(ZenvariaTextEntry zenvariaTextEntry)
        {
            // For example, a PaddingLeft of 8 at density 2.625 gives 21 pixels.
            var paddingLeft = zenvariaTextEntry.PaddingLeft.HasValue
                ? (int)System.Math.Round(this.Context.ToPixels(zenvariaTextEntry.PaddingLeft.Value))
                : Control.PaddingLeft;

            var paddingRight = zenvariaTextEntry.PaddingRight.HasValue
                ? (int)System.Math.Round(this.Context.ToPixels(zenvariaTextEntry.PaddingRight.Value))
                : Control.PaddingRight;

            Control.SetPadding(paddingLeft, Control.PaddingTop, paddingRight, Control.PaddingBottom);
        }
    }
}
