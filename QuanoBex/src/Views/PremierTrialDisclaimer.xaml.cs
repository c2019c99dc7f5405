/*
 * Code-behind for a page whose web view hands each navigation to the injected platform service,
 * blocking in-page loading whenever that service reports opening the URL externally.
 */
using Zenvaria.Interfaces.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PremierTrialDisclaimer : ContentPage
    {
        public PremierTrialDisclaimer(IPlatformService platformService)
        {
            PlatformService = platformService;

            InitializeComponent();
        }

        private void OnWebNavigating(object sender, WebNavigatingEventArgs e)
        {
            if (PlatformService.OpenUrlInExternalBrowser(new System.Uri(e.Url)))
            {
                // Cancelling keeps the web view on its current content; on false, the link loads
                // inside the page instead.
                e.Cancel = true;
            }
        }

        IPlatformService PlatformService { get; }
    }
}
