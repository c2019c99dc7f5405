/*
 * Code-behind for a Xamarin.Forms Frame whose child views come from its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanQrCodeOverlay : Frame
    {
        public ScanQrCodeOverlay()
        {
            InitializeComponent();
        }
    }
}
