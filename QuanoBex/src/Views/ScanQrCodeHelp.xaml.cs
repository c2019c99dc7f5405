/*
 * Code-behind for a Xamarin.Forms content page whose layout is built from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanQrCodeHelp : ContentPage
    {
        public ScanQrCodeHelp()
        {
            InitializeComponent();
        }
    }
}
