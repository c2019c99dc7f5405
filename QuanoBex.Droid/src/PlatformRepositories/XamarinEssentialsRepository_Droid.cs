/*
 * Maps each call of the interface onto one Xamarin.Essentials API with only small conversions. The
 * network state and energy saver become booleans, the battery fraction becomes a whole percentage,
 * and the support mail is built with a single recipient.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Zenvaria.Interfaces.PlatformRepositories;

namespace QuanoBex.Droid.PlatformRepositories
{
    /// <summary>
    /// Sharing, e-mail, calls, links, settings and the network and battery state through Xamarin.Essentials.
    /// </summary>
    public class XamarinEssentialsRepository_Droid : IXamarinEssentialsRepository
    {
        public Task ShareText(string text)
        {
            return Share.RequestAsync(new ShareTextRequest { Text = text });
        }

        public void OpenSettings()
        {
            AppInfo.ShowSettingsUI();
        }

        public bool IsInternetConnectionOn()
        {
            // Only full internet access counts, so local, constrained or unknown access all return
            // false.
            return Connectivity.NetworkAccess == NetworkAccess.Internet;
        }

        public bool DeviceEnergySaverEnabled()
        {
            return Battery.EnergySaverStatus == EnergySaverStatus.On;
        }

        /// <summary>
        /// The charge level as a percentage, 0 to 100.
        /// </summary>
        public int BatteryLevel()
        {
            // ChargeLevel is a fraction, so a level of 0.456 becomes 45.6 and rounds to 46.
            return (int)Math.Round(Battery.ChargeLevel * 100);
        }

        /// <summary>
        /// The body is sent as HTML.
        /// </summary>
        public Task SendEmail(string supportEmail, string emailSubject, string emailBody)
        {
            return Email.ComposeAsync(new EmailMessage
            {
                Subject = emailSubject,
                Body = emailBody,
                BodyFormat = EmailBodyFormat.Html,
                To = new List<string> { supportEmail }
            });
        }

        public void PlacePhoneCall(string number)
        {
            PhoneDialer.Open(number);
        }

        public Task OpenUrlAsync(Uri uri)
        {
            return Launcher.OpenAsync(uri);
        }

        public Task OpenUrlInBrowserAsync(Uri uri)
        {
            // SystemPreferred asks for the system's preferred in-app browser, unlike OpenUrlAsync,
            // which hands the URI to whatever app handles it.
            return Browser.OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
        }
    }
}
