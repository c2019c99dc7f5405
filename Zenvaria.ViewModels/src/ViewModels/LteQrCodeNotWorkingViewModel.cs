/*
 * Lets the user type or correct an IMEI by hand and then continue to the billing plan list.
 * OnNavigatedTo fills ImeiValue with AppModel.ActivationInfo.Imei. Each change to ImeiValue also
 * raises IsFormValid, which requires a valid IMEI and no busy operation. PersistSettings writes
 * the IMEI back into ActivationInfo, clears the ICCID to an empty string and navigates to
 * LteBillingPlans, so the later activation request carries this IMEI and an empty ICCID.
 */
using System;
using Zenvaria.DataStructures.Enums;
using Zenvaria.Interfaces.BleServices;
using Zenvaria.Interfaces.Extensions;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Repositories.DeviceInfo;
using Zenvaria.Interfaces.Services;
using Zenvaria.ViewModels.ViewModels.Base;
using Prism.Services;
using Prism.Navigation;
using Zenvaria.Interfaces.PlatformRepositories;

namespace Zenvaria.ViewModels.ViewModels
{
    public class LteQrCodeNotWorkingViewModel : VerifyTeloDeviceIdViewModelBase
    {
        private string _imeiValue;

        public LteQrCodeNotWorkingViewModel(
            IDeviceService deviceService,
            IConfigService configService,
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            IAppModel appModel,
            IDeviceInfoRepository deviceInfoRepository,
            IZenvariaBleStatusService zenvariaBleStatusService,
            ILoggerService loggerService,
            IPushNotificationService pushNotificationService,
            ISharedLibraryService sharedLibraryService,
            IDeviceCodeService deviceCodeService,
            ILteStatusService lteStatusService,
            IUserDialogRepository userDialogRepository,
            IUserPermissionRepository userPermissionRepository)
            : base(deviceService,
                   configService,
                   navigationService,
                   pageDialogService,
                   appModel,
                   deviceInfoRepository,
                   zenvariaBleStatusService,
                   loggerService,
                   pushNotificationService,
                   sharedLibraryService,
                   deviceCodeService,
                   lteStatusService,
                   userDialogRepository,
                   userPermissionRepository)
        {
        }

        public string ImeiValue
        {
            get => _imeiValue;
            set
            {
                // An unchanged value raises nothing, so setting the same IMEI again does not
                // refresh the form.
                if (_imeiValue == value)
                {
                    return;
                }

                _imeiValue = value;
                RaisePropertyChanged(nameof(ImeiValue));
                // IsFormValid is computed from ImeiValue, so it is announced together with each
                // change.
                RaisePropertyChanged(nameof(IsFormValid));
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            AppModel.CurrentPage = AppPages.LteQrCodeNotWorking;
            // The value goes through the setter, so both notifications fire for the prefilled
            // IMEI.
            ImeiValue = AppModel.ActivationInfo.Imei;
            base.OnNavigatedTo(parameters);
        }

        /// <summary>
        /// The IMEI format rules live in the IsValidImei extension; this property also blocks
        /// submission while busy.
        /// </summary>
        protected override bool IsFormValid => ImeiValue.IsValidImei() && !IsBusy;

        protected override void PersistSettings()
        {
            LoggerService.Debug(ImeiValue);
            AppModel.ActivationInfo.Imei = ImeiValue;
            // The ICCID is set to an empty string, not null, so the activation error log prints it
            // as empty instead of "-".
            AppModel.ActivationInfo.Iccid = string.Empty;

            LoggerService.HandleExceptions(async () =>
            {
                // A relative URI pushes the plan list onto the stack above this page.
                await NavigateToUri("LteBillingPlans");
            });
        }
    }
}
