/*
 * InitializeAsync reads the read-only flag from the navigation parameter first, because each
 * checkbox value it loads next is ORed with that flag. It then picks the terms URL by the device
 * country's name and sets IsCanada. Every checkbox setter and IsCanada raise IsFormValid, which is
 * computed again on each read, so bindings re-check the form after each change. PersistSettings
 * logs a first acceptance, copies the five flags into the app model's main fields and then pushes
 * account creation.
 */
using System.Threading.Tasks;
using Zenvaria.DataStructures.Enums;
using Zenvaria.DataStructures.Models.States;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Services;
using Zenvaria.ViewModels.ViewModels.Base;
using Prism.Navigation;
using Prism.Services;
using Zenvaria.Interfaces.Extensions;

namespace Zenvaria.ViewModels.ViewModels
{
    /// <summary>
    /// Collects acceptance of the terms and the 9-1-1 limits into the app model's main fields, then
    /// moves on to account creation. Read-only mode shows the terms with every box checked.
    /// </summary>
    public class TermsAndConditionsViewModel : PersistentSettingsViewModelBase
    {
        private string _url;
        private bool _acceptedLimitationsOf911;
        private bool _agreedToTermsAndConditions;
        private bool _acceptedDifferencesOfZenvaria911;
        private bool _acceptedRead911Description;
        private bool _acceptedZenvariaInEnglishOnly;
        private bool _isCanada;
        /// <summary>
        /// Read in InitializeAsync before the checkbox values, since each of them is ORed with it.
        /// </summary>
        private bool _readOnlyMode;

        /// <summary>
        /// Keeps the config service, which supplies the country-specific terms URL; the other
        /// dependencies go to the base class.
        /// </summary>
        public TermsAndConditionsViewModel(IDeviceService deviceService,
                                          INavigationService navigationService,
                                          IPageDialogService pageDialogService,
                                          IAppModel appModel,
                                          IConfigService configService,
                                          IAnalyticRepository analyticRepository,
                                          ILoggerService loggerService,
                                          ISharedLibraryService sharedLibraryService)
            : base(deviceService, navigationService, pageDialogService, appModel, loggerService, sharedLibraryService)
        {
            ConfigService = configService;
            AnalyticRepository = analyticRepository;
        }

        /// <summary>
        /// Raises PropertyChanged only when the URL really changes.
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
        /// Same fixed label texts as on the LTE screen.
        /// </summary>
        public string AgreeToTermsAndConditionsText => "I agree to the Standard Terms and Conditions above.";
        public string LimitationsOf911Text => "I am aware of and understand the limitations of dialing 911 to reach emergency services using the Zenvaria service, as described here: www.provider.example/911 and as set forth in Section 9 of the these Standard Terms and Conditions.";
        public string DifferencesOfZenvaria911Text => "I understand that there are important differences in the way 9-1-1 service operates on Zenvaria when compared with traditional telephone service.";
        public string Read911DescriptionText => "I have read the complete description of Zenvaria 9-1-1 service.";
        public string ZenvariaInEnglishOnlyText => "I understand that Zenvaria services are provided in English only.";

        /// <summary>
        /// CurrentPage is set here, on navigation, while the LTE screen sets it in InitializeAsync.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            AppModel.CurrentPage = AppPages.TermsAndConditions;

            base.OnNavigatedTo(parameters);
        }

        /// <summary>
        /// Without the parameter, _readOnlyMode keeps its current value, false on a new instance,
        /// and the boxes show exactly what the app model holds. Example: not read-only, stored
        /// AgreedToTermsAndConditions true and the others false, so only that box shows checked and
        /// IsFormValid stays false.
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            if (parameters.ContainsKey(PARAMETER_KEY))
            {
                // The parameter must be a bool. Any other type makes this cast throw.
                _readOnlyMode = (bool)parameters[PARAMETER_KEY];
                // The field is set directly, bypassing the setter, so the change has to be raised
                // here.
                RaisePropertyChanged(nameof(ReadOnlyMode));
            }

            // In read-only mode every box shows as checked, whatever was stored. The form is
            // therefore valid whenever the page is not busy.
            AcceptedLimitationsOf911 = AppModel.AcceptedLimitationsOf911 || ReadOnlyMode;
            AgreedToTermsAndConditions = AppModel.AgreedToTermsAndConditions || ReadOnlyMode;
            AcceptedDifferencesOfZenvaria911 = AppModel.AcceptedDifferencesOfZenvaria911 || ReadOnlyMode;
            AcceptedRead911Description = AppModel.AcceptedRead911Description || ReadOnlyMode;
            AcceptedZenvariaInEnglishOnly = AppModel.AcceptedZenvariaInEnglishOnly || ReadOnlyMode;

            // The country supplies both its Name, used to choose the terms URL, and the comparison
            // for IsCanada.
            var country = AppModel.DeviceCountry();
            // Unlike the LTE screen, the URL depends on the country name passed to the config
            // service.
            Url = ConfigService.GetTermsAndConditionUrl(country.Name);
            IsCanada = country == SupportedCountry.SupportedCountry_Canada;

            // Base initialization is awaited last, after the mode, the five flags, the URL and
            // IsCanada are set.
            await base.InitializeAsync(parameters);
        }

        /// <summary>
        /// Same rule as the LTE screen, without the billing plan: the three extra boxes count only
        /// for Canada.
        /// </summary>
        protected override bool IsFormValid => AgreedToTermsAndConditions
                                               && AcceptedLimitationsOf911
                                               && (AcceptedDifferencesOfZenvaria911 || !IsCanada)
                                               && (AcceptedRead911Description || !IsCanada)
                                               && (AcceptedZenvariaInEnglishOnly || !IsCanada)
                                               && !IsBusy;

        /// <summary>
        /// Raises IsFormValid too, because it switches the three extra clauses between required and
        /// ignored; for example, with only the two base boxes checked and not busy, a change to
        /// Canada makes the form invalid.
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
        /// Raises only its own name, since IsFormValid does not read it; InitializeAsync writes the
        /// field directly and raises this name by hand.
        /// </summary>
        public bool ReadOnlyMode
        {
            get => _readOnlyMode;
            set
            {
                if (_readOnlyMode == value)
                {
                    return;
                }

                _readOnlyMode = value;
                RaisePropertyChanged(nameof(ReadOnlyMode));
            }
        }

        /// <summary>
        /// After read-only mode the five flags are all true, so a save from that state stores all
        /// five acceptances as true. The flags are written before navigation starts.
        /// </summary>
        protected override void PersistSettings()
        {
            // This check must come before the assignments below. Once AgreedToTermsAndConditions
            // is stored as true, later saves are no longer logged.
            if (!AppModel.AgreedToTermsAndConditions)
            {
                // Logged before the flags are overwritten, so only a save made while the stored
                // agreement is still false logs it.
                SharedLibraryService.LogTelosetupTermsAndCondAccepted();
            }

            // All five are copied even when the form rule ignores three of them outside Canada, so
            // unchecked Canada-only boxes are stored as false.
            AppModel.AcceptedLimitationsOf911 = AcceptedLimitationsOf911;
            AppModel.AgreedToTermsAndConditions = AgreedToTermsAndConditions;
            AppModel.AcceptedDifferencesOfZenvaria911 = AcceptedDifferencesOfZenvaria911;
            AppModel.AcceptedRead911Description = AcceptedRead911Description;
            AppModel.AcceptedZenvariaInEnglishOnly = AcceptedZenvariaInEnglishOnly;

            // Relative URI, so account creation is pushed onto the current stack.
            LoggerService.HandleExceptions(async () =>
            {
                // Navigation starts after the flags are stored, so the app model already holds
                // them when account creation opens.
                await NavigateToUri("CreateZenvariaAccount");
            });
        }

        /// <summary>
        /// Every checkbox setter returns when unchanged, stores the value, raises its own name and
        /// then IsFormValid, because the form rule reads all five flags.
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
        /// This flag and the next two are required only when IsCanada is true.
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
        /// Getter-only and set once in the constructor.
        /// </summary>
        private IConfigService ConfigService { get; }
        private IAnalyticRepository AnalyticRepository { get; }
    }
}
