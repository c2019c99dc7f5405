// Stand-in for ZXing.Net.Mobile (not served) and the phone's camera: the scanning options the scanner pages set.
using System.Collections.Generic;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        /// <summary>Formats the decoder looks for; null or empty means all.</summary>
        public List<BarcodeFormat> PossibleFormats { get; set; }

        public bool UseCode39ExtendedMode { get; set; }
    }
}
