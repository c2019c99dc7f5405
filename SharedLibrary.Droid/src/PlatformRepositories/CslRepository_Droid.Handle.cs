using System.IO;
using Android.OS;
using GalriTo.DataStructures;

namespace SharedLibrary.Droid.PlatformRepositories
{
    public partial class CslRepository_Droid
    {
        /// <summary>
        /// Held for the process's life, since the native engine keeps the callback pointer.
        /// </summary>
        private static readonly UploaderCallbackDelegate NativeUploaderCallback = CslLibrary.UploaderCallback;

        private readonly object _handleLock = new object();

        /// <summary>
        /// Creates the native engine on first use, with its records kept under the app's data folder.
        /// </summary>
        private SharpCslSafeHandle Handle
        {
            get
            {
                lock (_handleLock)
                {
                    if (_handle == null)
                    {
                        CslLibrary.UploaderCallbackDelegate = CslRestRepository.SendRequest;
                        var workingDirectory = Path.Combine(Android.App.Application.Context.FilesDir.AbsolutePath, "csl");
                        Directory.CreateDirectory(workingDirectory);
                        _handle = CslLibrary.SharpCslInitialize(NativeUploaderCallback, CslConfigService.DevId, CslConfigService.DevModel,
                            CslConfigService.DevName, Build.Manufacturer, "Android", CslConfigService.OsVersion, CslConfigService.OsLocale,
                            CslConfigService.AppName, CslConfigService.AppVersion, workingDirectory);
                        _handle.Release = CslLibrary.SharpCslDispose;
                    }
                    return _handle;
                }
            }
        }
    }
}
