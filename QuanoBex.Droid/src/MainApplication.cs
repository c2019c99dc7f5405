using System;
using Android.App;
using Android.Runtime;
using QuanoBex.PlatformRepositories;
using Shiny;

namespace QuanoBex.Droid
{
    /// <summary>
    /// Starts Shiny before any activity runs, so its services (the BLE manager) are in the shared
    /// container when MainActivity creates App.
    /// </summary>
    [Application]
    public class MainApplication : Application
    {
        public MainApplication(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();
            ShinyHost.Init(new ShinyStartupRepository());
        }
    }
}
