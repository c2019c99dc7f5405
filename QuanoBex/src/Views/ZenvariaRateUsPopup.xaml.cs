/*
 * Popup page, shown through Rg.Plugins.Popup, whose content comes from its compiled XAML.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ZenvariaRateUsPopup : PopupPage
    {
        public ZenvariaRateUsPopup()
        {
            // Builds the XAML-declared elements; named elements are unusable before this runs.
            InitializeComponent();
        }
    }
}
