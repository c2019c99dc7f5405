/*
 * Lets the user type a device code by hand and then verifies it through the base class's
 * verification flow. On navigation, the field is pre-filled from the saved activation info's
 * device code. The form is valid only when the text passes IsValidDeviceCode and no operation is
 * busy. Persisting logs the manual entry through the shared library, then starts verification with
 * the code upper-cased.
 */
using System;
using Zenvaria.DataStructures.Enums;
using Zenvaria.Interfaces.BleServices;
using Zenvaria.Interfaces.Extensions;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Repositories.DeviceInfo;
using Zenvaria.Interfaces.Services;
using Zenvaria.ViewModels.ViewModels.Base;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace Zenvaria.ViewModels.ViewModels
{
    public class GenieQrCodeNotWorkingViewModel : VerifyTeloDeviceIdViewModelBase
    {
        /// <summary>
        /// Backing field for the entered code; OnNavigatedTo fills it from the saved activation
        /// info.
        /// </summary>
        private string _teloCode;

        public GenieQrCodeNotWorkingViewModel(IDeviceService deviceService, IConfigService configService, INavigationService navigationService, IPageDialogService pageDialogService, IAppModel appModel, IDeviceInfoRepository deviceInfoRepository, IZenvariaBleStatusService zenvariaBleStatusService, ILoggerService loggerService, IPushNotificationService pushNotificationService, ISharedLibraryService sharedLibraryService, IDeviceCodeService deviceCodeService, ILteStatusService lteStatusService, IUserDialogRepository userDialogRepository, IUserPermissionRepository userPermissionRepository) : base(deviceService, configService, navigationService, pageDialogService, appModel, deviceInfoRepository, zenvariaBleStatusService, loggerService, pushNotificationService, sharedLibraryService, deviceCodeService, lteStatusService, userDialogRepository, userPermissionRepository)
        {
        }

        public string TeloCode
        {
            get => _teloCode;
            set
            {
                if (_teloCode == value) return;

                _teloCode = value;
                RaisePropertyChanged(nameof(TeloCode));
                // IsFormValid depends on the code, so it is re-announced with each edit.
                RaisePropertyChanged(nameof(IsFormValid));
            }
        }

        /// <summary>
        /// Asks the keyboard to capitalize characters; PersistSettings upper-cases the code anyway
        /// before verifying.
        /// </summary>
        public Keyboard ActCodeKeyboard => Keyboard.Create(KeyboardFlags.CapitalizeCharacter);

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            AppModel.CurrentPage = AppPages.GenieQrCodeNotWorking;
            // Pre-fills the field with the saved code, so a returning user can resubmit without
            // retyping it.
            TeloCode = AppModel.ActivationInfo.DeviceCode;

            base.OnNavigatedTo(parameters);
        }

        #region Overrides of VerifyTeloDeviceIdViewModelBase

        /// <summary>
        /// Also requires !IsBusy, so the form reads as invalid while a verification is in progress.
        /// </summary>
        protected override bool IsFormValid => TeloCode.IsValidDeviceCode() && !IsBusy;

        #endregion

        #region Overrides of PersistentSettingsViewModelBase

        protected override void PersistSettings()
        {
            // The manual entry is logged with the text as typed, before it is upper-cased.
            SharedLibraryService.LogTelosetupActCodeEnteredManually(TeloCode);
            // The null-conditional call passes null to VerifyTeloDeviceId when no code is present,
            // instead of throwing here.
            LoggerService.HandleExceptions(async () => await VerifyTeloDeviceId(TeloCode?.ToUpper()));
        }

        #endregion
    }
}
