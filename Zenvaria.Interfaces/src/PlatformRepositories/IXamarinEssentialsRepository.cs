/*
 * Declares device services wrapped from Xamarin.Essentials: sharing text, opening settings,
 * connectivity, energy saver and battery checks, email, phone calls and URL opening.
 */
using System;
using System.Threading.Tasks;

namespace Zenvaria.Interfaces.PlatformRepositories
{
    public interface IXamarinEssentialsRepository
    {
        Task ShareText(string text);

        void OpenSettings();

        bool IsInternetConnectionOn();

        bool DeviceEnergySaverEnabled();

        int BatteryLevel();

        Task SendEmail(string supportEmail, string emailSubject, string emailBody);

        void PlacePhoneCall(string number);

        Task OpenUrlAsync(Uri uri);
        Task OpenUrlInBrowserAsync(Uri uri);
    }
}
