/*
 * Shows a Xamarin.Forms page whose content is declared entirely in its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class LteQrCodeNotWorking : ContentPage
    {
        public LteQrCodeNotWorking ()
        {
            // Builds the XAML-declared controls; without this call the page stays blank.
            InitializeComponent ();
        }
    }
}
