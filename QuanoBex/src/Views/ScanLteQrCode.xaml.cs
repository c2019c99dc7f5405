/*
 * Hosts a ZXing camera view that looks only for QR codes and hands each decoded text to the page
 * binding context's QrCodeCollectedCommand. The view is built and started in OnAppearing, then
 * stopped, unhooked and dropped in OnDisappearing, so every appearance gets a new one. The
 * EnableScanning bindable property switches frame analysis on the live view, and only when the
 * config service reports a camera.
 */
using System;
using System.Collections.Generic;
using Zenvaria.Interfaces.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;

namespace QuanoBex.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ScanLteQrCode : ContentPage
	{
        /// <summary>
        /// Null before the page first appears and after each disappearance.
        /// </summary>
        private ZXingScannerView _scannerView;
        public ScanLteQrCode(IConfigService configService)
		{
			ConfigService = configService;
            InitializeComponent();
		}

        /// <summary>
        /// Defaults to false; every change of value runs EnableScanningChanged.
        /// </summary>
        public static readonly BindableProperty EnableScanningProperty =
            BindableProperty.Create(nameof(EnableScanning), typeof(bool), typeof(ScanLteQrCode), false, BindingMode.OneWay, null, EnableScanningChanged);

        public bool EnableScanning
        {
            get => (bool)GetValue(EnableScanningProperty);
            set => SetValue(EnableScanningProperty, value);
        }

        public void EnableScanningMode()
        {
            // With no view yet, the value is not applied here, and OnAppearing does not call this
            // method.
            if (_scannerView != null)
            {
                // Runs on the main thread; any exception, including one from the camera check,
                // leaves analysis unchanged.
                Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        if (ConfigService.IsCameraAvailable)
                        {
                            _scannerView.IsAnalyzing = EnableScanning;
                        }
                    }
                    catch (Exception)
                    {
                        //We are not able to scan so don't
                    }
                });
            }
        }

        void ScanCompleted(Result result)
        {
            // Only the decoded text reaches the command; if there is no view or no bound command,
            // the result is dropped.
            _scannerView?.ScanResultCommand?.Execute(result.Text);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Keeps a repeated OnAppearing from building a second view.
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
                Options = new MobileBarcodeScanningOptions
                {
                    PossibleFormats = new List<BarcodeFormat>
                    {
                        BarcodeFormat.QR_CODE
                    },
                    UseCode39ExtendedMode = false
                },

                AutomationId = "zxingScannerView",

            };

            scannerView.OnScanResult += ScanCompleted;

            // The binding resolves against the page's binding context, assigned on the next line.
            scannerView.SetBinding(ZXingScannerView.ScanResultCommandProperty, "QrCodeCollectedCommand");
            scannerView.BindingContext = BindingContext;

            // Every 2 seconds this focuses at the centre: a 400 by 600 view focuses at (200, 300).
            Device.StartTimer(TimeSpan.FromSeconds(2), () =>
            {
                _scannerView?.AutoFocus(Convert.ToInt32(scannerView.Width / 2), Convert.ToInt32(scannerView.Height / 2));
                // The timer stops once OnDisappearing clears the view's binding context.
                return scannerView.BindingContext != null;
            });

            return scannerView;
        }

        /// <summary>
        /// BindableProperty needs a static callback, so the page is recovered by casting the
        /// bindable object.
        /// </summary>
        static void EnableScanningChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var page = (ScanLteQrCode)bindable;
            page.EnableScanningMode();
        }

        IConfigService ConfigService { get; }
    }
}
