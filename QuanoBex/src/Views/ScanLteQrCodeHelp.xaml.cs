/*
 * Code-behind for a XAML page that only loads its build-time compiled markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanLteQrCodeHelp : ContentPage
    {
        public ScanLteQrCodeHelp()
        {
            // Creates the controls declared in the page's XAML.
            InitializeComponent();
        }
    }
}
