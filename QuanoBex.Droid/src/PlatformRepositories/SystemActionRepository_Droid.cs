/*
 * Closes the app by killing its own process at once, so no lifecycle callbacks or pending work run
 * after the call.
 */
using Zenvaria.DataStructures.Enums;
using Zenvaria.Interfaces.PlatformRepositories;
using Firebase.Crashlytics;
using Zenvaria.DataStructures.Models;
using Android.OS;
using Android.Telephony;
using Android.Content;
using Java.Lang;

namespace QuanoBex.Droid.PlatformRepositories
{
    public class SystemActionRepository_Droid : ISystemActionRepository
    {
        public void CloseApplication()
        {
            Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
        }
    }
}
