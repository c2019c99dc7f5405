/*
 * Restores five LTE-adapter acceptances from the app model, takes the billing plan from the
 * navigation parameter and sets IsCanada from the device country, so that IsFormValid can be
 * judged. Every checkbox setter and IsCanada raise IsFormValid, which is computed again on each
 * read. PersistSettings logs a first acceptance, writes the five flags back into the app model,
 * then asks the billing plan repository to activate the plan with the ICCID and IMEI held in
 * ActivationInfo. A success records the feature, sends analytics and moves to a new root page; a
 * failure logs context to the CSL repository and shows the server's message.
 */
using System;
using System.Threading.Tasks;
using GalriTo.DataStructures.Enum;
using GalriTo.DataStructures.Interfaces;
using Zenvaria.DataStructures.Enums;
using Zenvaria.DataStructures.Models.LteBillingPlans;
using Zenvaria.DataStructures.Models.States;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Repositories.LMS;
using Zenvaria.Interfaces.Services;
using Zenvaria.ViewModels.ViewModels.Base;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;
using Zenvaria.Interfaces.Extensions;

namespace Zenvaria.ViewModels.ViewModels
{
    /// <summary>
    /// Collects the same acceptances as TermsAndConditionsViewModel but stores them in the
    /// LTE-adapter fields of the app model. Saving activates the billing plan passed in by
    /// navigation.
    /// </summary>
    public class TermsAndConditionsLteViewModel : PersistentSettingsViewModelBase
    {
        private string _url;
        private bool _acceptedLimitationsOf911;
        private bool _agreedToTermsAndConditions;
        private bool _acceptedDifferencesOfZenvaria911;
        private bool _acceptedRead911Description;
        private bool _acceptedZenvariaInEnglishOnly;
        private bool _isCanada;
        /// <summary>
        /// Null until InitializeAsync finds the navigation parameter. PersistSettings reads its
        /// IdObject and Title, so it relies on a plan having been passed.
        /// </summary>
        private LteBillingPlan _billingPlan;

        /// <summary>
        /// Keeps the four dependencies this screen uses itself; the rest go to the base class.
        /// CurrentPage is set in InitializeAsync, not here and not in OnNavigatedTo.
        /// </summary>
        public TermsAndConditionsLteViewModel(IDeviceService deviceService,
                                          INavigationService navigationService,
                                          IPageDialogService pageDialogService,
                                          IAppModel appModel,
                                          IConfigService configService,
                                          IAnalyticRepository analyticRepository,
                                          ILoggerService loggerService,
                                          ISharedLibraryService sharedLibraryService,
                                          ILteBillingPlansRepository lteBillingPlansRepository,
                                          ICslRepository cslRepository)
            : base(deviceService, navigationService, pageDialogService, appModel, loggerService, sharedLibraryService)
        {
            ConfigService = configService;
            AnalyticRepository = analyticRepository;
            LteBillingPlansRepository = lteBillingPlansRepository;
            CslRepository = cslRepository;
        }

        /// <summary>
        /// The equality guard raises PropertyChanged only when the URI really changes, so a
        /// repeated InitializeAsync with the same config value notifies nothing.
        /// </summary>
        public string Url
        {
            get => _url;
            set
            {
                if (_url == value)
                {
                    return;
                }

                _url = value;
                RaisePropertyChanged(nameof(Url));
            }
        }

        /// <summary>
        /// Fixed label texts for the five checkboxes, word for word the same as on
        /// TermsAndConditionsViewModel.
        /// </summary>
        public string AgreeToTermsAndConditionsText => "I agree to the Standard Terms and Conditions above.";
        public string LimitationsOf911Text => "I am aware of and understand the limitations of dialing 911 to reach emergency services using the Zenvaria service, as described here: www.provider.example/911 and as set forth in Section 9 of the these Standard Terms and Conditions.";
        public string DifferencesOfZenvaria911Text => "I understand that there are important differences in the way 9-1-1 service operates on Zenvaria when compared with traditional telephone service.";
        public string Read911DescriptionText => "I have read the complete description of Zenvaria 9-1-1 service.";
        public string ZenvariaInEnglishOnlyText => "I understand that Zenvaria services are provided in English only.";

        /// <summary>
        /// Each setter called here raises IsFormValid, so bindings re-check the form several times
        /// while loading; only the state after the last setter, with plan and country known,
        /// counts.
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            // Set at the start of initialization rather than in OnNavigatedTo, as the non-LTE
            // screen does.
            AppModel.CurrentPage = AppPages.TermsAndConditionsLte;

            // Restores earlier answers, so a user coming back sees the boxes already checked.
            AcceptedLimitationsOf911 = AppModel.AcceptedLimitationsOf911LteAdapter;
            AgreedToTermsAndConditions = AppModel.AgreedToTermsAndConditionsLteAdapter;
            AcceptedDifferencesOfZenvaria911 = AppModel.AcceptedDifferencesOfZenvaria911LteAdapter;
            AcceptedRead911Description = AppModel.AcceptedRead911DescriptionLteAdapter;
            AcceptedZenvariaInEnglishOnly = AppModel.AcceptedZenvariaInEnglishOnlyLteAdapter;

            // Without a billing plan parameter, IsFormValid stays false and the form cannot be
            // saved.
            if (parameters.ContainsKey(PARAMETER_KEY))
            {
                // The cast assumes the parameter holds an LteBillingPlan; a value of another type
                // makes it throw.
                _billingPlan = (LteBillingPlan)parameters[PARAMETER_KEY];
                // IsFormValid is computed, so its binding has to be refreshed by hand after
                // _billingPlan changes.
                RaisePropertyChanged(nameof(IsFormValid));
            }

            // Here the country is used only for IsCanada; the terms URL below is one fixed config
            // value, not chosen by country name.
            var country = AppModel.DeviceCountry();
             
            // Its setter raises only Url, so this assignment does not affect IsFormValid.
            Url = ConfigService.TermsAndConditionsUri;
            // Set through the property so that IsFormValid is raised again.
            IsCanada = country == SupportedCountry.SupportedCountry_Canada;

            // Base initialization is awaited last, after the plan, the acceptances, the URL and
            // IsCanada are all in place.
            await base.InitializeAsync(parameters);
        }

        /// <summary>
        /// The three extra 9-1-1 and English-only boxes are required only when the device country
        /// is Canada. For any other country, two boxes, a plan and not busy are enough.
        /// </summary>
        protected override bool IsFormValid => AgreedToTermsAndConditions
                                               && AcceptedLimitationsOf911
                                               && (AcceptedDifferencesOfZenvaria911 || !IsCanada)
                                               && (AcceptedRead911Description || !IsCanada)
                                               && (AcceptedZenvariaInEnglishOnly || !IsCanada)
                                               && !IsBusy
                                               && _billingPlan != null;

        /// <summary>
        /// Raises IsFormValid as well, because it switches three clauses between required and
        /// ignored. Example: with the two base boxes checked, a plan set and not busy, IsCanada
        /// going from false to true takes IsFormValid from true to false until the three extra
        /// boxes are checked.
        /// </summary>
        public bool IsCanada
        {
            get => _isCanada;
            set
            {
                if (_isCanada == value)
                {
                    return;
                }

                _isCanada = value;
                RaisePropertyChanged(nameof(IsCanada));
                RaisePropertyChanged(nameof(IsFormValid));
            }
        }

        /// <summary>
        /// The method is not async: the five flags are written and the lambda is handed to
        /// HandleExceptions before any activation result exists, so everything that depends on the
        /// response happens inside that lambda.
        /// </summary>
        protected override void PersistSettings()
        {
            // This check must come before the assignments below. Once the LTE agreement flag is
            // stored as true, later saves are no longer logged.
            if (!AppModel.AgreedToTermsAndConditionsLteAdapter)
            {
                SharedLibraryService.LogTelosetupTermsAndCondAccepted();
            }

            // Written before activation starts, so the acceptances stay stored even if activation
            // fails or is cancelled.
            AppModel.AcceptedLimitationsOf911LteAdapter = AcceptedLimitationsOf911;
            AppModel.AgreedToTermsAndConditionsLteAdapter = AgreedToTermsAndConditions;
            AppModel.AcceptedDifferencesOfZenvaria911LteAdapter = AcceptedDifferencesOfZenvaria911;
            AppModel.AcceptedRead911DescriptionLteAdapter = AcceptedRead911Description;
            AppModel.AcceptedZenvariaInEnglishOnlyLteAdapter = AcceptedZenvariaInEnglishOnly;

            // The request, its result logging, the feature record, navigation and the error dialog
            // all sit inside this one lambda given to LoggerService.HandleExceptions.
            LoggerService.HandleExceptions(async () =>
            {
                // The request carries the plan's IdObject and the ICCID and IMEI from
                // ActivationInfo as they stand; only the error log below replaces a missing IMEI
                // or ICCID with a dash.
                var response = await LteBillingPlansRepository.ActivateLteBillingPlanAsync(new ActivateLteBillingPlanRequest()
                {
                    IdObject = _billingPlan.IdObject,
                    Attributes = new ActivateLteBillingPlanAttribute
                    {
                        Iccid = AppModel.ActivationInfo.Iccid,
                        Imei = AppModel.ActivationInfo.Imei
                    }
                });

                // A cancelled or timed-out request ends silently: no result log, no analytics and
                // no dialog.
                if (IsResponseCanceledOrTimedOut(response))
                {
                    return;
                }

                // Reached for both outcomes once the request was neither cancelled nor timed out,
                // with the success flag as its only argument.
                SharedLibraryService.LogTelosetupLteActivationResult(response.IsSuccessful);

                // IsSuccessful picks the branch; the response Message is shown and logged only on
                // failure.
                if (response.IsSuccessful)
                {
                    // The GtcLteAdapter feature is recorded before navigating, so the next screen
                    // already sees it.
                    AppModel.ActivationInfo.AddFeature(ProductFeaturesEnum.GtcLteAdapter);

                    // The success event carries the plan title; the failure event below carries
                    // the server message instead.
                    AnalyticRepository.SendEvent("ZenvariaActivate4GPlan", _billingPlan.Title);

                    // Navigation is moved to the main thread. The absolute URI replaces the
                    // navigation stack, so back does not return to the terms.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await NavigateToNewRootUri("/NavigationPage/ConnectToTeloLte");
                    });
                }
                else
                {
                    // Only the server message goes to analytics; the fuller context, with
                    // identifiers, UTC time and plan title, goes to the CSL log at error level.
                    AnalyticRepository.SendEvent("ZenvariaActivate4GPlan_ApiException", response.Message);
                    // Missing customer key, IMEI or ICCID are written as "-" so the message keeps
                    // its fixed shape.
                    CslRepository.LogDebugMessage(string.Format(
                                                      "ErrorMessage: \"{0}\", UTC_Time: {1}, customerPk: {2}, myxID: {3}, IMEI: {4}, ICCID: {5}, BillingPlan: \"{6}\"",
                                                      response.Message,
                                                      DateTime.UtcNow,
                                                      AppModel.ActivationInfo.CustomerPrimaryKey ?? "-",
                                                      AppModel.ActivationInfo.GetMyxId(),
                                                      AppModel.ActivationInfo.Imei ?? "-",
                                                      AppModel.ActivationInfo.Iccid ?? "-",
                                                      _billingPlan.Title),
                                                  "ZenvariaActivate4GPlan_ApiException",
                                                  CslLogLevelEnum.Error);
                    // The user stays on this page with the server's message and can save again.
                    await DisplayDialog("Activation failed", response.Message, "OK");
                }
            });
        }

        /// <summary>
        /// Every checkbox setter follows the same steps: return when unchanged, store, raise its
        /// own name, then raise IsFormValid, because the form rule reads all five flags.
        /// </summary>
        public bool AgreedToTermsAndConditions
        {
            get => _agreedToTermsAndConditions;
            set
            {
                if (_agreedToTermsAndConditions == value)
                {
                    return;
                }

                _agreedToTermsAndConditions = value;
                RaisePropertyChanged(nameof(AgreedToTermsAndConditions));
                RaisePropertyChanged(nameof(IsFormValid));
            }
        }

        /// <summary>
        /// Required for every country, like AgreedToTermsAndConditions.
        /// </summary>
        public bool AcceptedLimitationsOf911
        {
            get => _acceptedLimitationsOf911;
            set
            {
                if (_acceptedLimitationsOf911 == value)
                {
                    return;
                }

                _acceptedLimitationsOf911 = value;
                RaisePropertyChanged(nameof(AcceptedLimitationsOf911));
                RaisePropertyChanged(nameof(IsFormValid));
            }
        }

        /// <summary>
        /// This flag and the next two are required only when IsCanada is true; for other countries
        /// their values do not affect IsFormValid.
        /// </summary>
        public bool AcceptedDifferencesOfZenvaria911
        {
            get => _acceptedDifferencesOfZenvaria911;
            set
            {
                if (_acceptedDifferencesOfZenvaria911 == value)
                {
                    return;
                }

                _acceptedDifferencesOfZenvaria911 = value;
                RaisePropertyChanged(nameof(AcceptedDifferencesOfZenvaria911));
                RaisePropertyChanged(nameof(IsFormValid));
            }
        }

        public bool AcceptedRead911Description
        {
            get => _acceptedRead911Description;
            set
            {
                if (_acceptedRead911Description == value)
                {
                    return;
                }

                _acceptedRead911Description = value;
                RaisePropertyChanged(nameof(AcceptedRead911Description));
                RaisePropertyChanged(nameof(IsFormValid));
            }
        }

        public bool AcceptedZenvariaInEnglishOnly
        {
            get => _acceptedZenvariaInEnglishOnly;
            set
            {
                if (_acceptedZenvariaInEnglishOnly == value)
                {
                    return;
                }

                _acceptedZenvariaInEnglishOnly = value;
                RaisePropertyChanged(nameof(AcceptedZenvariaInEnglishOnly));
                RaisePropertyChanged(nameof(IsFormValid));
            }
        }

        /// <summary>
        /// Getter-only and set once in the constructor, so the instances PersistSettings uses
        /// cannot change during the page's life.
        /// </summary>
        private IConfigService ConfigService { get; }
        private ICslRepository CslRepository { get; }
        private IAnalyticRepository AnalyticRepository { get; }
        private ILteBillingPlansRepository LteBillingPlansRepository { get; }
    }
}
