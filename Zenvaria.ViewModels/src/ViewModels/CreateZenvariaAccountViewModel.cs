/*
 * Collects and validates the customer's first name, last name, email, contact phone number and
 * email-subscription choice for account creation. OnNavigatedTo copies these from
 * AppModel.ActivationInfo.Customer into bound properties. Each string setter also re-raises
 * IsFormValid, so the form's validity follows every edit. PersistSettings writes the values back
 * to the same Customer object and then moves on to the next step. The phone number passes through
 * ToDigitsOnly both when it is loaded and when it is saved.
 */
using Zenvaria.DataStructures.Enums;
using Zenvaria.Interfaces.Extensions;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Services;
using Zenvaria.ViewModels.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;

namespace Zenvaria.ViewModels.ViewModels
{
    public class CreateZenvariaAccountViewModel : PersistentSettingsViewModelBase
    {
        private DelegateCommand _subscribeToEmailsCommand;

        #region Constructor

        public CreateZenvariaAccountViewModel(
            IDeviceService deviceService,
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            IAppModel appModel,
            ILoggerService loggerService,
            ISharedLibraryService sharedLibraryService)
            : base(
                deviceService,
                navigationService,
                pageDialogService,
                appModel,
                loggerService,
                sharedLibraryService) { }

        #endregion

        #region Properties

        private string _contactPhoneNumber;
        public string ContactPhoneNumber
        {
            get => _contactPhoneNumber;
            set
            {
                // An equal value returns early, so neither the property nor IsFormValid raises a
                // change notification; the other string setters follow the same pattern.
                if (_contactPhoneNumber == value) return;
                _contactPhoneNumber = value;
                RaisePropertyChanged(nameof(ContactPhoneNumber));
                RaisePropertyChanged(nameof(IsFormValid));
            }
        }

        private string _email;
        public string Email
        {
            get => _email;
            set
            {
                if (_email == value) return;
                _email = value;
                RaisePropertyChanged(nameof(Email));
                RaisePropertyChanged(nameof(IsFormValid));
            }
        }

        private string _firstName;
        public string FirstName
        {
            get => _firstName;
            set
            {
                if (_firstName == value) return;
                _firstName = value;
                RaisePropertyChanged(nameof(FirstName));
                RaisePropertyChanged(nameof(IsFormValid));
            }
        }

        private string _lastName;
        public string LastName
        {
            get => _lastName;
            set
            {
                if (_lastName == value) return;
                _lastName = value;
                RaisePropertyChanged(nameof(LastName));
                RaisePropertyChanged(nameof(IsFormValid));
            }
        }

        private bool _subscribeToEmails;
        public bool SubscribeToEmails
        {
            get => _subscribeToEmails;
            set
            {
                // This setter does not raise IsFormValid, because the subscription choice plays no
                // part in validation.
                if (_subscribeToEmails == value) return;
                _subscribeToEmails = value;
                RaisePropertyChanged(nameof(SubscribeToEmails));
            }
        }

        /// <summary>
        /// The command is created on first read and cached, so every binding gets the same
        /// instance; executing it flips SubscribeToEmails through SubscribeToEmailsImpl.
        /// </summary>
        public DelegateCommand SubscribeToEmailsCommand =>
            _subscribeToEmailsCommand ?? (_subscribeToEmailsCommand = new DelegateCommand(SubscribeToEmailsImpl));

        #endregion

        #region Methods

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Customer fields are copied before base.OnNavigatedTo, so the form is populated by
            // the time the base runs, and each assignment raises IsFormValid.
            AppModel.CurrentPage = AppPages.CreateZenvariaAccount;
            FirstName = AppModel.ActivationInfo.Customer.FirstName;
            LastName = AppModel.ActivationInfo.Customer.LastName;
            Email = AppModel.ActivationInfo.Customer.Email;
            ContactPhoneNumber = AppModel.ActivationInfo.Customer.PhoneNumber.ToDigitsOnly();
            SubscribeToEmails = AppModel.ActivationInfo.Customer.GetNews;
            base.OnNavigatedTo(parameters);
        }

        /// <summary>
        /// Each name must be 1 to 32 characters long: a 33-character FirstName fails the &lt; 33
        /// test, and a null one yields a null length, which makes the comparison false. Email's
        /// length is checked before IsValidEmailAddress, so the extension only sees a non-empty
        /// string. Any non-empty phone passes, and the form is invalid while IsBusy is true.
        /// </summary>
        protected override bool IsFormValid => FirstName?.Length > 0
                && FirstName?.Length < 33
                && LastName?.Length > 0
                && LastName?.Length < 33
                && Email?.Length > 0
                && Email.IsValidEmailAddress(allowNullOrEmpty: false, checkForExtraEmails: false)
                && ContactPhoneNumber?.Length > 0
                && !IsBusy;

        protected override void PersistSettings()
        {
            AppModel.ActivationInfo.Customer.FirstName = FirstName;
            AppModel.ActivationInfo.Customer.LastName = LastName;
            AppModel.ActivationInfo.Customer.Email = Email;
            // The value goes through ToDigitsOnly again because the user may have edited the bound
            // value after it was loaded.
            AppModel.ActivationInfo.Customer.PhoneNumber = ContactPhoneNumber.ToDigitsOnly();
            AppModel.ActivationInfo.Customer.GetNews = SubscribeToEmails;

            // PersistSettings returns void, so navigation to CreateZenvariaAccountStep2 runs
            // through HandleExceptions without being awaited here; all Customer fields are already
            // written before it starts.
            LoggerService.HandleExceptions(
                async () =>
                {
                    await NavigateToUri("CreateZenvariaAccountStep2");
                });
        }

        private void SubscribeToEmailsImpl()
        {
            SubscribeToEmails = !SubscribeToEmails;
        }

        #endregion
    }
}
