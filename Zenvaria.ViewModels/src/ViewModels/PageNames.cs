namespace Zenvaria.ViewModels.ViewModels
{
    /// <summary>
    /// Names the pages are registered under for navigation (their class names).
    /// </summary>
    public static class PageNames
    {
        public const string DebugData = "DebugData";
        public const string OpenWebPage = "OpenWebPage";
        public const string QrCodeNotWorking = "QrCodeNotWorking";
        public const string ScanQrCode = "ScanQrCode";
    }
}
