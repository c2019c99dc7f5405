/*
 * Second step of account creation. The two bound password fields feed IsFormValid, and
 * PersistSettings stores the password on AppModel.ActivationInfo.Customer and then pushes the
 * ServiceAddress page. Neither member is called in this file; both override members of
 * PersistentSettingsViewModelBase.
 */
using Zenvaria.DataStructures.Enums;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Services;
using Zenvaria.ViewModels.ViewModels.Base;
using Prism.Navigation;
using Prism.Services;

namespace Zenvaria.ViewModels.ViewModels
{
    /// <summary>
    /// Second account step: the password, typed twice, goes on the activation's customer before the
    /// service address.
    /// </summary>
    public class CreateZenvariaAccountStep2ViewModel : PersistentSettingsViewModelBase
    {
        #region Constructor

        public CreateZenvariaAccountStep2ViewModel(
            IDeviceService deviceService,
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            IAppModel appModel,
            ILoggerService loggerService,
            ISharedLibraryService sharedLibraryService)
            : base(deviceService, navigationService, pageDialogService, appModel, loggerService, sharedLibraryService) { }

        #endregion

        #region Properties

        private string _password;
        public string Password
        {
            get => _password;
            set
            {
                if (_password == value) return;
                _password = value;
                RaisePropertyChanged(nameof(Password));
                // Both setters also raise IsFormValid, because it reads both fields; without that,
                // bindings to it would keep a stale value.
                RaisePropertyChanged(nameof(IsFormValid));
            }
        }

        private string _confirmPassword;
        public string ConfirmPassword
        {
            get => _confirmPassword;
            set
            {
                if (_confirmPassword == value) return;
                _confirmPassword = value;
                RaisePropertyChanged(nameof(ConfirmPassword));
                // Example: "abc" and "abc" is valid unless IsBusy is set. "abc" and "ABC" is not,
                // because string == compares ordinally and with case. "   " typed twice is not,
                // because it is whitespace only.
                RaisePropertyChanged(nameof(IsFormValid));
            }
        }

        #endregion

        #region Methods

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            AppModel.CurrentPage = AppPages.CreateZenvariaAccountStep2;
            base.OnNavigatedTo(parameters);
        }

        /// <summary>
        /// A password that is not blank and typed the same twice, as the page's "Passwords need to
        /// match" check asks.
        /// </summary>
        protected override bool IsFormValid => !string.IsNullOrWhiteSpace(Password) && Password == ConfirmPassword && !IsBusy;

        protected override void PersistSettings()
        {
            // ActivationInfo and its Customer must already exist here, or the assignment throws
            // before any navigation happens.
            AppModel.ActivationInfo.Customer.Password = Password;

            // The password is stored before navigating, so the ServiceAddress step already sees
            // it. The push keeps this step on the stack, so Back returns to it.
            LoggerService.HandleExceptions(async () => await NavigateToUri("ServiceAddress"));
        }

        #endregion
    }
}
