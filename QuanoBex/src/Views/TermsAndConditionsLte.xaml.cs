/*
 * Shows the terms page and passes links followed in its web view to the platform service, which
 * can open them in an external browser.
 */
using System;
using Zenvaria.Interfaces.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TermsAndConditionsLte : ContentPage
    {
        public TermsAndConditionsLte(IPlatformService platformService)
        {
            PlatformService = platformService;

            InitializeComponent();
        }

        void OnWebNavigating(object sender, WebNavigatingEventArgs e)
        {
            if (PlatformService.OpenUrlInExternalBrowser(new Uri(e.Url)))
            {
                // Cancelling stops the web view from loading the URL itself; when the service
                // returns false, the page loads it as usual.
                e.Cancel = true;
            }
        }

        private IPlatformService PlatformService { get; }
    }
}
