/*
 * Shows a trial disclaimer whose title and description depend on the customer's state or province.
 * InitializeAsync reads that code from AppModel.ActivationInfo.Address and starts
 * FetchPremierTrialDisclaimer. That method takes the text from the legal-content repository, or
 * from the fixed texts in the two switch methods when the call fails or is cut off. Persisting the
 * settings fetches a vault URL from CreditCardService and starts a new navigation stack at the
 * card-entry page with that URL.
 */
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Repositories.PremierTrialDisclaimer;
using Zenvaria.Interfaces.Services;
using Zenvaria.DataStructures.Enums;
using Zenvaria.ViewModels.ViewModels.Base;
using Prism.Navigation;
using Prism.Services;
using System.Threading.Tasks;

namespace Zenvaria.ViewModels.ViewModels
{
    public class PremierTrialDisclaimerViewModel : PersistentSettingsViewModelBase
    {
        public PremierTrialDisclaimerViewModel(
            IDeviceService deviceService,
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            IAppModel appModel,
            IPremierTrialDisclaimerRepository premierTrialDisclaimerRepository,
            ILoggerService loggerService,
            ICreditCardService creditCardService,
            ISharedLibraryService sharedLibraryService) :
            base(
                deviceService,
                navigationService,
                pageDialogService,
                appModel,
                loggerService,
                sharedLibraryService)
        {
            PremierTrialDisclaimerRepository = premierTrialDisclaimerRepository;
            CreditCardService = creditCardService;
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            // A null property name tells bindings that every property may have changed, so the
            // view rereads all of its values.
            RaisePropertyChanged(propertyName: null);
            // The code is stored before the fetch because both the repository request and the
            // fallback switches read this field.
            _selectedStateOrProvince = AppModel.ActivationInfo.Address.StateOrProvince;
            // Not awaited: the texts arrive later through the property setters, and
            // base.InitializeAsync runs without waiting for them.
            FetchPremierTrialDisclaimer();
            await base.InitializeAsync(parameters);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            AppModel.CurrentPage = AppPages.PremierTrialDisclaimer;
            base.OnNavigatedTo(parameters);
        }

        protected override void PersistSettings()
        {
            LoggerService.HandleExceptions(async () =>
            { 
                var response = await CreditCardService.GetOssVaultUrlAsync();
                // A cancelled or timed-out response leaves the user on this page with no
                // navigation.
                if (IsResponseCanceledOrTimedOut(response))
                { return; }

                // An absolute URI starts a fresh stack at CreditCardInfo, and the vault URL is
                // passed along to it.
                await NavigateToNewRootUri("/NavigationPage/CreditCardInfo", response.Url);
            });
        }

        public string TitleOfCustomTrialDisclaimer
        {
            get { return _titleOfCustomTrialDisclaimer; }
            set
            {
                // As in the description property below, a change is raised only when the text
                // differs.
                if (_titleOfCustomTrialDisclaimer == value)
                {
                    return;
                }

                _titleOfCustomTrialDisclaimer = value;
                RaisePropertyChanged();
            }
        }

        public string DescriptionOfCustomTrialDisclaimer
        {
            get { return _descriptionOfCustomTrialDisclaimer; }
            set
            {
                if (_descriptionOfCustomTrialDisclaimer == value)
                {
                    return;
                }

                _descriptionOfCustomTrialDisclaimer = value;
                RaisePropertyChanged();
            }
        }

        private string _titleOfCustomTrialDisclaimer;
        private string _descriptionOfCustomTrialDisclaimer;
        /// <summary>
        /// Holds the state or province code copied in InitializeAsync; it keys both the repository
        /// request and the fallback switches.
        /// </summary>
        private string _selectedStateOrProvince;
        private ICreditCardService CreditCardService { get; }
        private IPremierTrialDisclaimerRepository PremierTrialDisclaimerRepository { get; }

        private void FetchPremierTrialDisclaimer()
        {
            LoggerService.HandleExceptions(async () =>
            {
                // Both texts start empty, and one of the two branches below assigns both of them
                // before UpdateBindingProperties runs.
                string title = string.Empty;
                string desc = string.Empty;
                var response = await PremierTrialDisclaimerRepository.GetLegalContentData(_selectedStateOrProvince);
                // A response that arrived but reports failure is treated like a timeout, so both
                // cases fall back to the fixed texts.
                if (IsResponseCanceledOrTimedOut(response) || !response.IsSuccessful)
                {
                    title = GetHardcodedTitleOfCustomTrialDisclaimer();
                    desc = GetHardcodedDescriptionOfCustomTrialDisclaimer();
                }
                else
                {
                    // A successful response supplies both strings from its body, used as given.
                    title = response.Body.Content.Title;
                    desc = response.Body.Content.Description;
                }

                // Title and description are assigned together, so the view never shows one from
                // the repository and the other from the fallback.
                UpdateBindingProperties(title, desc);
            });
        }

        private string GetHardcodedTitleOfCustomTrialDisclaimer()
        {
            // Three codes share one title. Any other code, including null, gets an empty string.
            // For example, a failed fetch for a state outside the list leaves the title blank.
            switch (_selectedStateOrProvince)
            {
                case "NY":
                case "IL":
                case "ID":
                    return "Your Zenvaria system comes with a free trial of Zenvaria Premier, a bundle of enhanced calling features.";

                default:
                    return "";
            }
        }

        private string GetHardcodedDescriptionOfCustomTrialDisclaimer()
        {
            // The same three codes get a description: the first two share one text and the third
            // has its own. Every other code gets an empty string, matching the title switch.
            switch (_selectedStateOrProvince)
            {
                case "NY":
                case "IL":
                    return "At the end of the trial period, you will automatically be enrolled into Zenvaria Premier and charged $9.99 per month until you cancel. If you do not wish to keep Zenvaria Premier, you can opt-out inside account.provider.example and not be billed and you can cancel by calling 1-800-555-0100 or online [<a href='https://account.provider.example/account/services' target='_blank'>here</a>]. For more information, please read our full terms and conditions.";

                case "ID":
                    return "At the end of the trial period, you will automatically be enrolled into Zenvaria Premier and charged $9.99 per month until you cancel. If you do not wish to keep Zenvaria Premier, you can opt-out inside account.provider.example and not be billed and you can cancel by calling 1-800-555-0100 or emailing advocate@provider.example . For more information, please read our full terms and conditions.";

                default:
                    return "";
            }
        }

        /// <summary>
        /// Goes through the public setters, so each changed value raises its own notification.
        /// </summary>
        private void UpdateBindingProperties(string title, string desc)
        {
            TitleOfCustomTrialDisclaimer = title;
            DescriptionOfCustomTrialDisclaimer = desc;
        }
    }
}
