/*
 * Signs the user in with a phone number and password and, on success, continues into the
 * device-verification flow of its base class. Both fields feed IsFormValid, which also requires
 * that no operation is busy. PersistSettings runs the login under a progress dialog and branches
 * on the response. A null response stops quietly. An access token leads to fetching the activation
 * code and verifying it. A 401 shows an error and clears the fields, and any other failure goes to
 * the base's cancel or timeout handling. Two commands open terms or privacy pages for one of two
 * countries picked from an action sheet.
 */
using Zenvaria.DataStructures.Enums;
using Zenvaria.DataStructures.Models.Authentication;
using Zenvaria.Interfaces.BleServices;
using Zenvaria.Interfaces.Extensions;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Repositories.DeviceInfo;
using Zenvaria.Interfaces.Services;
using Zenvaria.ViewModels.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using GalriTo.DataStructures.Enum;
using GalriTo.DataStructures.Interfaces;

namespace Zenvaria.ViewModels.ViewModels
{
    public class LoginViewModel : VerifyTeloDeviceIdViewModelBase
    {
        /// <summary>
        /// Backing fields for the credentials; both are reset to null after a 401 response.
        /// </summary>
        private string _phoneNumber;
        private string _password;
        private DelegateCommand _goToTermsAndConditionsCommand;
        private DelegateCommand _goToPrivacyPolicyCommand;

        public LoginViewModel(IDeviceService deviceService, IConfigService configService, INavigationService navigationService, IPageDialogService pageDialogService, IAppModel appModel, IDeviceInfoRepository deviceInfoRepository, IZenvariaBleStatusService zenvariaBleStatusService, IAuthenticationService authenticationService, IUserDialogRepository userDialogRepository, ILoggerService loggerService, IPushNotificationService pushNotificationService, IDeviceCodeService deviceCodeService, ILteStatusService lteStatusService, ISharedLibraryService sharedLibraryService, ICslRepository cslRepository, IUserPermissionRepository userPermissionRepository) : base(deviceService, configService, navigationService, pageDialogService, appModel, deviceInfoRepository, zenvariaBleStatusService, loggerService, pushNotificationService, sharedLibraryService, deviceCodeService, lteStatusService, userDialogRepository, userPermissionRepository)
        {
            AuthenticationService = authenticationService;
            CslRepository = cslRepository;
        }

        public string PhoneNumber
        {
            get => _phoneNumber;
            set
            {
                if (_phoneNumber == value) return;

                _phoneNumber = value;
                RaisePropertyChanged(nameof(PhoneNumber));
                // IsFormValid depends on both fields, so each setter re-announces it.
                RaisePropertyChanged(nameof(IsFormValid));
            }
        }

        public string Password
        {
            get => _password;
            set
            {
                if (_password == value) return;

                _password = value;
                RaisePropertyChanged(nameof(Password));
                RaisePropertyChanged(nameof(IsFormValid));
            }
        }

        /// <summary>
        /// Commands are created on first access and cached in their fields.
        /// </summary>
        public DelegateCommand GoToTermsAndConditionsCommand => _goToTermsAndConditionsCommand ?? (_goToTermsAndConditionsCommand = new DelegateCommand(GoToTermsAndConditions));
        public DelegateCommand GoToPrivacyPolicyCommand => _goToPrivacyPolicyCommand ?? (_goToPrivacyPolicyCommand = new DelegateCommand(GoToPrivacyPolicy));

        private void GoToTermsAndConditions()
        {
            LoggerService.HandleExceptions(async () =>
            {
                const string ca = "Canada";
                const string us = "United States";
                // Only the two country buttons lead anywhere; cancelling or dismissing the sheet
                // returns some other value and nothing happens.
                var result = await DisplayActionSheet("Terms and Conditions for which country would you like to see?", us, ca);
                if (result == us || result == ca)
                {
                    // The chosen button text itself is passed to the config service to choose the
                    // URL, so the labels must match what GetTermsAndConditionUrl expects.
                    await NavigateToUri(PageNames.OpenWebPage, ConfigService.GetTermsAndConditionUrl(result));
                }
            });
            
        }

        private void GoToPrivacyPolicy()
        {
            LoggerService.HandleExceptions(async () =>
            {
                const string ca = "Canada";
                const string us = "United States";
                var result = await DisplayActionSheet("Policies for which country would you like to see?", us, ca);
                if (result == us || result == ca)
                {
                    // Same pattern as the terms page: the picked country text chooses the
                    // privacy-policy URL.
                    await NavigateToUri(PageNames.OpenWebPage, ConfigService.GetPrivacyPolicyUrl(result));
                }
            });
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            AppModel.CurrentPage = AppPages.Login;

            base.OnNavigatedTo(parameters);
        }

        /// <summary>
        /// The null-conditional checks make null fields count as empty, so a cleared form is
        /// invalid.
        /// </summary>
        protected override bool IsFormValid => PhoneNumber?.Length > 0 && Password?.Length > 0 && !IsBusy;

        protected override void PersistSettings()
        {
            LoggerService.HandleExceptions(async () =>
            {
                // A fresh token source is created for each login attempt.
                var source = new System.Threading.CancellationTokenSource();

                // The using block disposes the progress dialog when the block exits, including on
                // every early return below.
                using (UserDialogRepository.Progress("Logging in..."))
                {
                    var authResponse = await AuthenticationService.TryLoginAsync(PhoneNumber, Password, source.Token);
                    // A null response ends the attempt without any message to the user.
                    if (authResponse == null)
                    {
                        return;
                    }

                    // An access token is treated as successful authentication, whatever HTTP
                    // status came back with it.
                    if (authResponse.AccessToken != null)
                    {
                        // Login has been successful
                        var activationCode = await DeviceCodeService.GetActivationCodeAsync();

                        // Login aborts here only when both hold: no activation code and an error
                        // text. A missing code with no error, or an error alongside a code, still
                        // goes on to verification.
                        if (activationCode == null && authResponse.Error != null)
                        {
                            var errorDetails = new ErrorDetails
                            {
                                Title = "Login Failed",
                                Message = authResponse.Error
                            };

                            ShowErrorDetails(errorDetails);

                            return;
                        }

                        // Records a navigation preference keyed to the Login page before
                        // verification starts, for the base class to use.
                        SetNavigationPref<VerifyTeloDeviceIdViewModelBase>(AppPages.Login, DefaultOverrideName);

                        await VerifyTeloDeviceId(activationCode);
                    }
                    else
                    {
                        // 401 is the only status that is treated as wrong credentials.
                        if (authResponse.HttpStatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            CslRepository.LogDebugMessage("Wrong credentials", nameof(PersistSettings), CslLogLevelEnum.Error);

                            var errorDetails = new ErrorDetails
                            {
                                Title = "Login Failed",
                                Message = "We don't recognize your phone number and/or password. Please try again."
                            };

                            ShowErrorDetails(errorDetails);

                            // Clearing both fields through their setters re-announces IsFormValid,
                            // so the form becomes invalid until the user types again.
                            PhoneNumber = null;
                            Password = null;
                        }
                        else
                        {
                            // Every other failure without a token is passed to the base helper for
                            // canceled or timed-out responses.
                            IsResponseCanceledOrTimedOut(authResponse);
                        }
                    }
                }
            });
        }

        #region Webservices

        /// <summary>
        /// Services used only by this page; the rest are held by the verification base class.
        /// </summary>
        private IAuthenticationService AuthenticationService { get; }
        private ICslRepository CslRepository { get; }

        #endregion
    }
}
