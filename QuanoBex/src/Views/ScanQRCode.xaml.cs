/*
 * Hosts a camera scanner that reads only QR codes, built fresh each time the page appears and torn
 * down each time it disappears. OnAppearing creates the view, places it in ScannerFrame and starts
 * the camera. Decoded results pass through ScanCompleted to the command bound as
 * QrCodeCollectedCommand on the page's binding context. The bindable EnableScanning toggles frame
 * analysis on the main thread, but only when the config service reports a camera.
 */
using System;
using System.Collections.Generic;
using Zenvaria.Interfaces.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using ZXing.Net.Mobile.Forms;
// ReSharper disable AssignNullToNotNullAttribute

namespace QuanoBex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanQrCode
    {
        /// <summary>
        /// Two-way bindable with default false; every change calls EnableScanningMode through
        /// EnableScanningChanged.
        /// </summary>
        public static readonly BindableProperty EnableScanningProperty =
            BindableProperty.Create(nameof(EnableScanning), typeof(bool), typeof(ScanQrCode), false,
                                    BindingMode.TwoWay, propertyChanged: EnableScanningChanged);

        private ZXingScannerView _scannerView;

        // ReSharper disable once NotNullOrRequiredMemberIsNotInitialized
        public ScanQrCode(IConfigService configService)
        {
            ConfigService = configService;
            
            InitializeComponent();
        }

        public bool EnableScanning
        {
            get => (bool) GetValue(EnableScanningProperty);
            set => SetValue(EnableScanningProperty, value);
        }

        public void EnableScanningMode()
        {
            // With no scanner view, the new value is only stored and is not applied to any view.
            if (_scannerView != null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        // Any exception from the camera check or the analyzing toggle is
                        // swallowed.
                        if (ConfigService.IsCameraAvailable)
                            _scannerView.IsAnalyzing = EnableScanning;
                    }
                    catch (Exception)
                    {
                    }
                });
            }
        }

        void ScanCompleted(Result result)
        {
            // Only the decoded text reaches the command; nothing runs when no view or command is
            // bound.
            if (_scannerView?.ScanResultCommand != null)
                _scannerView.ScanResultCommand.Execute(result.Text);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The guard ensures only one view is built per appearance.
            if (_scannerView == null)
            {
                _scannerView = CreateCameraView();
                ScannerFrame.Content = _scannerView;
                _scannerView.IsScanning = true;
            }
        }


        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Clearing the view's BindingContext below also ends the focus timer on its next tick.
            _scannerView.IsScanning = false;
            _scannerView.OnScanResult -= ScanCompleted;
            _scannerView.RemoveBinding(ZXingScannerView.ScanResultCommandProperty);
            ScannerFrame.Content = null;
            _scannerView.BindingContext = null;
            _scannerView = null;
        }

        ZXingScannerView CreateCameraView()
        {
            var scannerView = new ZXingScannerView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Options = new ZXing.Mobile.MobileBarcodeScanningOptions
                {
                    PossibleFormats = new List<BarcodeFormat> {BarcodeFormat.QR_CODE},
                    UseCode39ExtendedMode = false
                },
                AutomationId = "zxingScannerView"
            };

            scannerView.OnScanResult += ScanCompleted;

            scannerView.SetBinding(ZXingScannerView.ScanResultCommandProperty, "QrCodeCollectedCommand");
            // Sharing the page's context lets the command binding resolve against the page's view
            // model.
            scannerView.BindingContext = BindingContext;

            // Every two seconds the camera autofocuses at the view's centre, e.g. (180, 320) for a
            // 360x640 view.
            Device.StartTimer(TimeSpan.FromSeconds(2), () =>
            {
                _scannerView?.AutoFocus(Convert.ToInt32(scannerView.Width / 2), Convert.ToInt32(scannerView.Height / 2));
                // Returning false once BindingContext is cleared stops the timer.
                return scannerView.BindingContext != null;
            });

            return scannerView;
        }

        private static void EnableScanningChanged(BindableObject bindable, object oldValue, object newValue) => ((ScanQrCode) bindable).EnableScanningMode();

		private IConfigService ConfigService { get; }
	}
}
