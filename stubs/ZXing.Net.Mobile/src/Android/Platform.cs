// Stand-in for ZXing.Net.Mobile (not served) and the phone's camera: the Android start-up call 012 makes when a camera exists.
namespace ZXing.Net.Mobile.Forms.Android
{
    public static class Platform
    {
        public static void Init() => ScannerCamera.IsAvailable = true;
    }
}
