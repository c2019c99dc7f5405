// Stand-in for ZXing.Net.Mobile (not served) and the phone's camera: the host's `scan <text>` shows the camera a QR code.
using System.Linq;
using ZXing.Common;
using ZXing.QrCode;

namespace ZXing.Net.Mobile.Forms
{
    /// <summary>The camera. It works once Platform.Init has run (the app calls it only when Android reports a camera).</summary>
    public static class ScannerCamera
    {
        public static bool IsAvailable { get; set; }

        /// <summary>
        /// Makes a QR code image holding <paramref name="text"/> and lets every scanner view that is scanning,
        /// analysing and on screen decode it, on the caller's thread. Returns how many views read a code.
        /// </summary>
        public static int Scan(string text)
        {
            if (!IsAvailable || string.IsNullOrEmpty(text))
                return 0;
            var image = new BarcodeWriterPixelData
            {
                Format = BarcodeFormat.QR_CODE,
                Options = new QrCodeEncodingOptions { Width = 300, Height = 300, Margin = 4, CharacterSet = "UTF-8" }
            }.Write(text);
            var frame = new RGBLuminanceSource(image.Pixels, image.Width, image.Height, RGBLuminanceSource.BitmapFormat.BGRA32);

            ZXingScannerView[] views;
            lock (ZXingScannerView.Instances)
                views = ZXingScannerView.Instances.Select(w => w.TryGetTarget(out var v) ? v : null).Where(v => v != null).ToArray();

            var read = 0;
            foreach (var view in views.Where(v => v.SeesFrames))
            {
                var options = view.Options;
                var reader = new BarcodeReaderGeneric();
                if (options?.PossibleFormats?.Count > 0)
                    reader.Options.PossibleFormats = options.PossibleFormats;
                reader.Options.UseCode39ExtendedMode = options?.UseCode39ExtendedMode ?? false;
                var result = reader.Decode(frame);
                if (result == null)
                    continue;
                read++;
                view.RaiseScanResult(result);
            }
            return read;
        }
    }
}
