/*
 * Lets the user type a device code by hand when scanning fails, then submits it through the
 * verification in VerifyTeloDeviceIdViewModelBase. On arrival the page records itself as the
 * current page and prefills TeloCode from AppModel.ActivationInfo.DeviceCode. Each change to
 * TeloCode also re-raises IsFormValid so bound controls update. PersistSettings logs the entered
 * code, then runs VerifyTeloDeviceId on an upper-cased copy inside LoggerService.HandleExceptions.
 */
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
    public class QrCodeNotWorkingViewModel : VerifyTeloDeviceIdViewModelBase
    {
        private string _teloCode;

        public QrCodeNotWorkingViewModel(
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
          : base(deviceService, configService, navigationService, pageDialogService, appModel, deviceInfoRepository, zenvariaBleStatusService, loggerService, pushNotificationService, sharedLibraryService, deviceCodeService, lteStatusService, userDialogRepository, userPermissionRepository)
        {
        }

        public string TeloCode
        {
            get => _teloCode;
            set
            {
                // Assigning an equal value returns early, so no change notifications fire. This
                // includes assigning null when the value is already null.
                if (_teloCode == value)
                {
                    return;
                }

                _teloCode = value;

                RaisePropertyChanged(nameof(TeloCode));
                // IsFormValid is computed from TeloCode, so it is announced as changed too.
                RaisePropertyChanged(nameof(IsFormValid));
            }
        }

        /// <summary>
        /// This only asks the keyboard to capitalize characters. Lower-case input is still
        /// possible, which is why the code is upper-cased again before verification.
        /// </summary>
        public Keyboard ActCodeKeyboard => Keyboard.Create(KeyboardFlags.CapitalizeCharacter);

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            AppModel.CurrentPage = DataStructures.Enums.AppPages.QrCodeNotWorking;

            // Prefilling goes through the setter, so a different stored code raises both
            // notifications. Both assignments happen before base.OnNavigatedTo runs.
            TeloCode = AppModel.ActivationInfo.DeviceCode;

            base.OnNavigatedTo(parameters);
        }

        protected override bool IsFormValid => TeloCode.IsValidDeviceCode() && !IsBusy;

        protected override void PersistSettings()
        {
            // The log gets the code as typed. Only the value passed to VerifyTeloDeviceId is
            // upper-cased, and a null TeloCode stays null through the null-conditional call.
            SharedLibraryService.LogTelosetupActCodeEnteredManually(TeloCode);

            LoggerService.HandleExceptions(async () =>
            {
                await VerifyTeloDeviceId(TeloCode?.ToUpper());
            });
        }
    }
}
