// Stand-in for ZXing.Net.Mobile (not served) and the phone's camera: the Forms scanner view, fed by ScannerCamera.
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerView : View
    {
        public static readonly BindableProperty IsScanningProperty =
            BindableProperty.Create(nameof(IsScanning), typeof(bool), typeof(ZXingScannerView), false);

        public static readonly BindableProperty IsAnalyzingProperty =
            BindableProperty.Create(nameof(IsAnalyzing), typeof(bool), typeof(ZXingScannerView), true);

        public static readonly BindableProperty OptionsProperty =
            BindableProperty.Create(nameof(Options), typeof(MobileBarcodeScanningOptions), typeof(ZXingScannerView));

        public static readonly BindableProperty ResultProperty =
            BindableProperty.Create(nameof(Result), typeof(Result), typeof(ZXingScannerView));

        public static readonly BindableProperty ScanResultCommandProperty =
            BindableProperty.Create(nameof(ScanResultCommand), typeof(ICommand), typeof(ZXingScannerView));

        // Views the camera can feed; weak so a discarded view is not kept alive.
        internal static readonly List<WeakReference<ZXingScannerView>> Instances = new List<WeakReference<ZXingScannerView>>();

        public ZXingScannerView()
        {
            lock (Instances)
            {
                Instances.RemoveAll(w => !w.TryGetTarget(out _));
                Instances.Add(new WeakReference<ZXingScannerView>(this));
            }
        }

        public event Action<Result> OnScanResult;

        public bool IsScanning
        {
            get => (bool)GetValue(IsScanningProperty);
            set => SetValue(IsScanningProperty, value);
        }

        public bool IsAnalyzing
        {
            get => (bool)GetValue(IsAnalyzingProperty);
            set => SetValue(IsAnalyzingProperty, value);
        }

        public MobileBarcodeScanningOptions Options
        {
            get => (MobileBarcodeScanningOptions)GetValue(OptionsProperty);
            set => SetValue(OptionsProperty, value);
        }

        public Result Result
        {
            get => (Result)GetValue(ResultProperty);
            set => SetValue(ResultProperty, value);
        }

        public ICommand ScanResultCommand
        {
            get => (ICommand)GetValue(ScanResultCommandProperty);
            set => SetValue(ScanResultCommandProperty, value);
        }

        /// <summary>The last point focused on, (-1, -1) before the first call.</summary>
        public Point FocusPoint { get; private set; } = new Point(-1, -1);

        public void AutoFocus(int x, int y) => FocusPoint = new Point(x, y);

        /// <summary>True while the camera preview is on and frames are decoded: scanning, analysing and on screen.</summary>
        internal bool SeesFrames
        {
            get
            {
                if (!IsScanning || !IsAnalyzing) return false;
                var onPage = false;
                for (Element e = this; e != null; e = e.Parent)
                {
                    if (e is VisualElement v && !v.IsVisible) return false;
                    onPage |= e is Page;
                }
                return onPage;
            }
        }

        /// <summary>
        /// A read reaches the page once, through OnScanResult; the pages hand result.Text on to the
        /// ScanResultCommand they bind, so the view does not run that command itself.
        /// </summary>
        internal void RaiseScanResult(Result result)
        {
            Result = result;
            OnScanResult?.Invoke(result);
        }
    }
}
