/*
 * Root view model that requires a non-null device service and exposes an IsBusy flag. SetIsBusy
 * and ClearIsBusy queue the change on the main thread through BeginInvokeOnMainThread. The flag is
 * then set later, not before these methods return.
 */
using System;
using Prism.Mvvm;
using Prism.Services;

namespace Zenvaria.ViewModels.ViewModels.Base
{
    public abstract class ViewModelBase : BindableBase
    {
        #region constructor

        protected ViewModelBase(IDeviceService deviceService)
        {
            if (deviceService == null)
            {
                throw new ArgumentNullException(nameof(deviceService));
            }
            DeviceService = deviceService;
        }

        #endregion

        #region protected members

        protected void SetIsBusy()
        {
            DeviceService.BeginInvokeOnMainThread(() => { IsBusy = true; });
        }

        protected void ClearIsBusy()
        {
            DeviceService.BeginInvokeOnMainThread(() => { IsBusy = false; });
        }

        protected IDeviceService DeviceService { get; }

        #endregion

        #region public members

        public bool IsBusy
        {
            get => _isBusy;
            // Every assignment raises PropertyChanged, even when the value is the same, and then
            // calls OnIsBusyChanged, a hook that derived classes can override.
            protected set
            {
                _isBusy = value;
                RaisePropertyChanged();
                OnIsBusyChanged();
            }
        }

        #endregion

        #region private members

        private bool _isBusy;

        #endregion

        protected virtual void OnIsBusyChanged()
        {
        }
    }
}
