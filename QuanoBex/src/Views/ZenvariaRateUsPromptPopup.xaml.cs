/*
 * Shows a popup page whose layout comes from its compiled XAML, loaded when the constructor calls
 * InitializeComponent.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ZenvariaRateUsPromptPopup : PopupPage
    {
        #region Methods

        public ZenvariaRateUsPromptPopup()
        {
            InitializeComponent();
        }

        #endregion
    }
}
