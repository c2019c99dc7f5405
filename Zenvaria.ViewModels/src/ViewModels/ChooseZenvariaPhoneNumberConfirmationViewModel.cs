/*
 * Confirms the phone number chosen on the list page, reserves it, activates the customer and then
 * routes to either a trial disclaimer or credit-card entry. InitializeAsync shows the digits
 * stored in ActivationInfo.ZenvariaPhoneNumber in dashed form. PersistSettings reserves that
 * number and records the ReservationId on ActivationInfo. It then calls ActivateCustomerAsync from
 * the base class, and only a true result moves on. The address state picks the next root page: CA,
 * CO and TX go to PremierTrialDisclaimer, and any other or unparsable state goes to CreditCardInfo
 * with a vault URL fetched first.
 */
using Zenvaria.DataStructures.Enums;
using Zenvaria.DataStructures.Models.PhoneNumbers;
using Zenvaria.Interfaces.Extensions;
using Zenvaria.Interfaces.Repositories.Activation;
using Zenvaria.Interfaces.Repositories.PhoneNumbers;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Services;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.ViewModels.ViewModels.Base;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Threading.Tasks;

namespace Zenvaria.ViewModels.ViewModels
{
    public class ChooseZenvariaPhoneNumberConfirmationViewModel : CustomerActivationViewModelBase
    {
        private string _selectedPhoneNumber;

        public ChooseZenvariaPhoneNumberConfirmationViewModel(
            IDeviceService deviceService,
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            IAppModel appModel,
            ICustomerActivationRepository customerActivationRepository,
            IPushNotificationService pushNotificationService,
            IReserveNumberRepository reserveNumberRepository,
            IAnalyticRepository analyticRepository,
            ILoggerService loggerService,
            ICreditCardService creditCardService,
            ISharedLibraryService sharedLibraryService)
            : base(deviceService, navigationService, pageDialogService, appModel, customerActivationRepository, pushNotificationService, analyticRepository, loggerService, sharedLibraryService)
        {
            ReserveNumberRepository = reserveNumberRepository;
            CreditCardService = creditCardService;
        }

        #region Public Properties

        public string SelectedPhoneNumber
        {
            get
            {
                return _selectedPhoneNumber;
            }
            set
            {
                if (_selectedPhoneNumber == value) return;

                _selectedPhoneNumber = value;
                RaisePropertyChanged();
            }
        }

        #endregion Public Properties

        #region Public Methods

        #region XamarinFormsLifecycleMethods
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            // The dashed text is for display only; ActivationInfo keeps the plain digits, and
            // those are what ReserveNumberAsync receives.
            SelectedPhoneNumber = AppModel.ActivationInfo.ZenvariaPhoneNumber.FormatSeparatedNumber(new[] { 3, 6 }, "-");

            await base.InitializeAsync(parameters);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            AppModel.CurrentPage = AppPages.ChooseZenvariaPhoneNumberConfirmation; 
        }
        #endregion XamarinFormsLifecycleMethods

        #region Command Methods

        #endregion Command Methods

        #endregion Public Methods

        #region Private Properties

        private IReserveNumberRepository ReserveNumberRepository { get; }
        private ICreditCardService CreditCardService {get;}

        #endregion Private Properties

        #region Can Execute Methods - For Commands not Delegates

        #endregion Can Execute Methods

        #region Overrides

        /// <summary>
        /// There are no fields to check on this page, so the form is valid whenever no other work
        /// is running.
        /// </summary>
        protected override bool IsFormValid => !IsBusy;

        #endregion Overrides

        #region Private Methods

        protected override void PersistSettings()
        {
            LoggerService.HandleExceptions(async () =>
                {
                    var reserveNumberResponse = await ReserveNumberRepository.ReserveNumberAsync(AppModel.ActivationInfo.ZenvariaPhoneNumber);
                    // A cancelled or timed-out request ends the flow here, before the error
                    // details and analytics below.
                    if (IsResponseCanceledOrTimedOut(reserveNumberResponse)) return;

                    if (!reserveNumberResponse.IsSuccessful)
                    {
                        // Status 0 gives the communication-error title and any other status the
                        // reservation title; the server message is used with HTML tags stripped
                        // when it is non-empty, otherwise a fixed fallback text.
                        var errorDetails = new ErrorDetailsViewModelBase.ErrorDetails
                            {
                                Title = reserveNumberResponse.Status == 0 ? "Communication Error" : "Number Reservation Issue",
                                Message = reserveNumberResponse.Message != null && 
                                            reserveNumberResponse.Message.Length > 0 ? 
                                                reserveNumberResponse.Message.StripHtmlTags() : 
                                                "The reservation request failed. Please contact customer service at 1-800-555-0100."
                            };

                        // The analytics event carries the same message the user sees, including
                        // the fallback text.
                        AnalyticRepository.SendErrorCategory("ZenvariaPhoneSelection_ApiException", errorDetails.Message);
                        ShowErrorDetails(errorDetails);
                        return;
                    }

                    // Stored only on success, so on any failure above ReservationId keeps its
                    // previous value.
                    AppModel.ActivationInfo.ReservationId = reserveNumberResponse.ReservationId;  // Reservation successful, save the id

                    // A false result ends the flow on this page, with no navigation from here.
                    if(await ActivateCustomerAsync())
                    {
                        // Enum.TryParse is case-sensitive here and matches the state text to a
                        // member name, e.g. "TX" parses and leads to the disclaimer, while "tx" or
                        // a state missing from the enum falls through to credit-card entry.
                        if(Enum.TryParse(AppModel.ActivationInfo.Address.StateOrProvince, out PremierTrialDisclaimerUsState currentProvince))
                        {
                            if(IsShowPremierTrialScreenForState(currentProvince))
                            {
                                await NavigateToNewRootUri("/NavigationPage/PremierTrialDisclaimer");
                            }
                            else
                            {
                                await OpenCreditCardScreen();
                            }
                        }
                        else
                        {
                            await OpenCreditCardScreen();
                        }
                    }
                });
        }

        private async Task OpenCreditCardScreen()
        {
            // A cancelled or timed-out vault request leaves the user on this page; otherwise the
            // returned URL is passed to CreditCardInfo as the navigation argument.
            var creditCardVaultResponse = await CreditCardService.GetOssVaultUrlAsync();
            if (IsResponseCanceledOrTimedOut(creditCardVaultResponse)) return;

            await NavigateToNewRootUri("/NavigationPage/CreditCardInfo", creditCardVaultResponse.Url);
        }

        private bool IsShowPremierTrialScreenForState(PremierTrialDisclaimerUsState state)
        {
            // Only these three states route to the disclaimer; every other parsed state goes to
            // credit-card entry.
            return state == PremierTrialDisclaimerUsState.CA ||
                   state == PremierTrialDisclaimerUsState.CO ||
                   state == PremierTrialDisclaimerUsState.TX;
        }
        #endregion Private Methods
    }
}
