using System;
using Zenvaria.Interfaces.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TermsAndConditions : ContentPage
    {
        public TermsAndConditions(IPlatformService platformService)
        {
            // Assigned before InitializeComponent, which hooks up OnWebNavigating, so a navigation
            // raised while the page loads never finds PlatformService null.
            PlatformService = platformService;

            InitializeComponent();
        }

        /// <summary>
        /// The terms page stays loaded only when the platform service declines the link.
        /// </summary>
        void OnWebNavigating(object sender, WebNavigatingEventArgs e)
        {
            if (PlatformService.OpenUrlInExternalBrowser(new Uri(e.Url)))
            {
                // If we are opening in an external browser, cancel the request to navigate to the
                // URL. Otherwise, the user ends up with the original URL (just the Zenvaria web page)
                // in the app, which could be confusing. Instead, give them a blank WebView that
                // still works to agree to the Terms and Conditions.
                e.Cancel = true;
            }
        }

        IPlatformService PlatformService { get; }
    }
}
