// Stand-in for Xamarin.Forms.Platform.Android's Forms class and ExportRenderer attribute: Forms.Init gives
// Xamarin.Forms its platform services from the host's main thread (AndroidHostBridge.MainThread) and routes
// alerts and action sheets to the host's screen (AndroidHostBridge.OpenDialog).
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }

    public static class Forms
    {
        static readonly object Subscriber = new object();

        public static bool IsInitialized { get; private set; }

        public static void SetFlags(params string[] flags) => Device.SetFlags(flags);

        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            Device.PlatformServices = new PlatformServices();
            Device.Info = new StandInDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            if (IsInitialized) return;
            IsInitialized = true;
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            MessagingCenter.Subscribe<Page, AlertArguments>(Subscriber, Page.AlertSignalName, (page, a) =>
                AndroidHostBridge.OpenDialog(a.Title, a.Message, new[] { a.Accept, a.Cancel }, b => a.SetResult(b != null && b == a.Accept)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Subscriber, Page.ActionSheetSignalName, (page, a) =>
                AndroidHostBridge.OpenDialog(a.Title, null, new[] { a.Destruction }.Concat(a.Buttons ?? Enumerable.Empty<string>()).Append(a.Cancel), b => a.SetResult(b ?? a.Cancel)));
        }

        sealed class SystemResources : ISystemResourcesProvider
        {
            /// <summary>
            /// Gives an empty dictionary, so keys such as TitleStyle or BodyStyle are absent,
            /// whereas the Xamarin.Forms Android provider fills them with the device styles.
            /// </summary>
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        sealed class StandInDeviceInfo : DeviceInfo
        {
            /// <summary>
            /// Fixed 1080 by 1920 pixel screen and a density of 3, where Xamarin.Forms reads the
            /// device's real display metrics.
            /// </summary>
            public override Size PixelScreenSize => new Size(1080, 1920);
            public override Size ScaledScreenSize => new Size(360, 640);
            public override double ScalingFactor => Platform.Android.ContextExtensions.Density;
        }

        /// <summary>Animation frames every 16 ms on the main thread's queue while Forms wants them.</summary>
        sealed class QueueTicker : Ticker
        {
            static readonly TimeSpan Frame = TimeSpan.FromMilliseconds(16);
            bool _on;
            protected override void EnableTimer() { if (!_on) { _on = true; AndroidHostBridge.MainThread.PostDelayed(Frame, Tick); } }
            protected override void DisableTimer() => _on = false;
            void Tick() { if (!_on) return; SendSignals(16); AndroidHostBridge.MainThread.PostDelayed(Frame, Tick); }
        }

        sealed class PlatformServices : IPlatformServices
        {
            static readonly HttpClient Http = new HttpClient();

            public bool IsInvokeRequired => !AndroidHostBridge.MainThread.IsMainThread;
            /// <summary>
            /// Always Light, whereas Xamarin.Forms reads the device's night-mode setting.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public string RuntimePlatform => Device.Android;
            public void BeginInvokeOnMainThread(Action action) => AndroidHostBridge.MainThread.Post(action);
            public Ticker CreateTicker() => new QueueTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic && (a == typeof(Device).Assembly || a.GetReferencedAssemblies().Any(n => n.Name == "Xamarin.Forms.Core"))).ToArray();

            public string GetHash(string input) => GetMD5Hash(input);
            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
            {
                NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22,
                NamedSize.Body => 16, NamedSize.Header => 96, NamedSize.Title => 24, NamedSize.Subtitle => 16, NamedSize.Caption => 12,
                _ => 14,
            };

            public Color GetNamedColor(string name) => Color.Default;
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Http.GetStreamAsync(uri, cancellationToken);
            public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStorage(Path.Combine(AndroidHostBridge.DataDir, "isolated"));
            /// <summary>
            /// The host only shows a message naming the address, whereas Xamarin.Forms starts a
            /// view intent that opens it.
            /// </summary>
            public void OpenUriAction(Uri uri) => AndroidHostBridge.Show("Opened: " + uri);
            public void QuitApplication() => AndroidHostBridge.CurrentActivity?.Finish();

            /// <summary>Renderers never render here, so native views have no size of their own.</summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);

            /// <summary>Each tick posts the next; a zero interval's next tick runs behind the work already posted (MainThreadQueue.PostTick).</summary>
            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                void Tick() { if (callback()) Next(); }
                void Next() { if (interval > TimeSpan.Zero) AndroidHostBridge.MainThread.PostDelayed(interval, Tick); else AndroidHostBridge.MainThread.PostTick(Tick); }
                Next();
            }
        }

        /// <summary>Forms' file store (image cache) as a folder in the data folder.</summary>
        sealed class FolderStorage : IIsolatedStorageFile
        {
            readonly string _root;
            public FolderStorage(string root) { _root = root; Directory.CreateDirectory(root); }
            string Full(string path) => Path.Combine(_root, path);
            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }
}
