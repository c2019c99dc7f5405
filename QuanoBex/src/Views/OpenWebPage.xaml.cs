/*
 * Hosts a web page whose navigations are first offered to the platform service; when that service
 * reports it opened the URL in the external browser, the in-page navigation is cancelled.
 */
using Zenvaria.Interfaces.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OpenWebPage : ContentPage
    {
        #region Properties

        IPlatformService PlatformService { get; }

        #endregion

        #region Methods

        public OpenWebPage(IPlatformService platformService)
        {
            PlatformService = platformService;

            InitializeComponent();
        }

        private void OnWebNavigating(object sender, WebNavigatingEventArgs e)
        {
            // Open External URI's in the External Browser & Prevent them from opening in the WebView
            if (PlatformService.OpenUrlInExternalBrowser(new Uri(e.Url)))
            {
                // Cancelling keeps the WebView on its current page, so the same link is not also
                // loaded inside it.
                e.Cancel = true;
            }
        }

        #endregion
    }
}
