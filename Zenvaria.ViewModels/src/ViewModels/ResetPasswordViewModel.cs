/*
 * Collects a phone number and an email address and asks IResetPasswordRepository to start a
 * password reset. Both setters re-raise IsFormValid. PersistSettings logs the phone number and
 * awaits the repository. Then it does one of three things: it ignores a canceled or timed-out
 * response, confirms success and goes back, or shows a fixed error.
 */
using Zenvaria.DataStructures.Enums;
using Zenvaria.Interfaces.Extensions;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Repositories.Authentication;
using Zenvaria.Interfaces.Services;
using Zenvaria.ViewModels.ViewModels.Base;
using Prism.Navigation;
using Prism.Services;

namespace Zenvaria.ViewModels.ViewModels
{
    public class ResetPasswordViewModel : PersistentSettingsViewModelBase
    {
        private string _phoneNumber;
        private string _email;

        public ResetPasswordViewModel(
            IDeviceService deviceService,
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            IAppModel appModel,
            IResetPasswordRepository resetPasswordRepository,
            ILoggerService loggerService,
            ISharedLibraryService sharedLibraryService) : base(deviceService,
            navigationService,
            pageDialogService,
            appModel,
            loggerService,
            sharedLibraryService)
        {
            ResetPasswordRepository = resetPasswordRepository;
        }

        public string Email
        {
            get => _email;
            set
            {
                // Assigning an equal value returns early, so neither notification is raised.
                if (_email == value)
                {
                    return;
                }

                _email = value;

                RaisePropertyChanged(nameof(Email));
                RaisePropertyChanged(nameof(IsFormValid));
            }
        }

        public string PhoneNumber
        {
            get => _phoneNumber;
            set
            {
                if (_phoneNumber == value)
                {
                    return;
                }

                _phoneNumber = value;

                RaisePropertyChanged(nameof(PhoneNumber));
                RaisePropertyChanged(nameof(IsFormValid));
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            AppModel.CurrentPage = AppPages.ResetPassword;

            base.OnNavigatedTo(parameters);
        }

        /// <summary>
        /// For a null Email or PhoneNumber, the lifted comparison null &gt; 0 is false, so null and
        /// empty both fail before IsValidEmailAddress is reached. The phone number gets only this
        /// length check and no format check.
        /// </summary>
        protected override bool IsFormValid => Email?.Length > 0 &&
                                            Email.IsValidEmailAddress(false, false) &&
                                            PhoneNumber?.Length > 0 &&
                                            !IsBusy;

        /// <summary>
        /// Set once in the constructor and read only by PersistSettings.
        /// </summary>
        private IResetPasswordRepository ResetPasswordRepository { get; }

        protected override void PersistSettings()
        {
            SharedLibraryService.LogTelosetupPasswordChanging(PhoneNumber);

            LoggerService.HandleExceptions(async () =>
            {
                var response = await ResetPasswordRepository.ResetPasswordAsync(PhoneNumber, Email);

                // Canceled or timed-out responses return here. For them, neither the success
                // dialog nor the error details are shown.
                if (IsResponseCanceledOrTimedOut(response))
                {
                    return;
                }

                if (response.IsSuccessful)
                {
                    // The dialog is awaited before GoBack, so the page is left only after the
                    // dialog call completes.
                    await DisplayDialog("Check your email", "We sent an email to " + Email + ". Tap the link in that email to reset your password.", "OK");

                    await GoBack();
                }
                else
                {
                    // The failure title and message are fixed. Nothing from the response reaches
                    // the user, so a wrong phone number and a wrong email look the same.
                    var errorDetails = new ErrorDetailsViewModelBase.ErrorDetails
                    {
                        Title = "Password Reset Failed",
                        Message = "Please verify your Zenvaria phone number and email address and try again."
                    };

                    ShowErrorDetails(errorDetails);
                }
            });
        }
    }
}
