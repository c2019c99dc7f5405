/*
 * Loads the phone numbers on offer for the area code and city chosen on the previous page, shows
 * them in dashed form, and records the user's pick on ActivationInfo. InitializeAsync reads
 * AppModel.SelectedZenvariaPhoneNumberAreaCode and SelectedZenvariaPhoneNumberCity, which the
 * previous page's PersistSettings stored, and queries the repository once per initialization.
 * Tapping a number turns it back into digits, stores it as ActivationInfo.ZenvariaPhoneNumber and
 * opens the confirmation page, which reads that value.
 */
using Zenvaria.DataStructures.Enums;
using Zenvaria.DataStructures.Models.PhoneNumbers;
using Zenvaria.Interfaces.Extensions;
using Zenvaria.Interfaces.Repositories.PhoneNumbers;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Services;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.ViewModels.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Zenvaria.ViewModels.ViewModels
{
    public class ChooseZenvariaPhoneNumberListViewModel : ErrorDetailsViewModelBase
    {
        private List<string> _availableNumbers;
        private DelegateCommand<string> _numberSelectedCommand;

        public ChooseZenvariaPhoneNumberListViewModel(
                IDeviceService deviceService,
                INavigationService navigationService,
                IPageDialogService pageDialogService,
                IAppModel appModel,
                IZenvariaPhoneNumbersForCityRepository zenvariaPhoneNumbersForCityRepository,
                IAnalyticRepository analyticRepository,
                ISharedLibraryService sharedLibraryService,
                ILoggerService loggerService)
                : base(
                    deviceService,
                    navigationService,
                    pageDialogService,
                    appModel,
                    sharedLibraryService,
                    loggerService)
        {
            ZenvariaPhoneNumbersForCityRepository = zenvariaPhoneNumbersForCityRepository;
            AnalyticRepository = analyticRepository;
        }

        #region Public Properties

        public List<string> AvailableNumbers
        {
            get
            {
                return _availableNumbers;
            }
            set
            {
                // The comparison goes through the getter, which returns the same field, so
                // assigning the same list instance raises nothing.
                if (AvailableNumbers == value)
                    return;

                _availableNumbers = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Created once and reused; the command parameter is the tapped dashed string.
        /// </summary>
        public DelegateCommand<string> NumberSelectedCommand => _numberSelectedCommand ?? (_numberSelectedCommand = new DelegateCommand<string>(NumberSelected));

        #endregion Public Properties

        #region Public Methods

        #region XamarinFormsLifecycleMethods
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            var areaCodeAvailableNumberResponse = 
                await ZenvariaPhoneNumbersForCityRepository.GetZenvariaPhoneNumbersForCity(
                                                            AppModel.SelectedZenvariaPhoneNumberAreaCode, 
                                                            AppModel.SelectedZenvariaPhoneNumberCity);
            // A cancelled or timed-out request returns before base.InitializeAsync runs, so the
            // base initialization is skipped on that path.
            if (IsResponseCanceledOrTimedOut(areaCodeAvailableNumberResponse)) return;

            // An unsuccessful response leaves AvailableNumbers unset and reports nothing here;
            // only a successful but empty list goes to analytics, tagged with the area code.
            if (areaCodeAvailableNumberResponse.IsSuccessful)
            {
                if(areaCodeAvailableNumberResponse.Numbers.Any())   
                {
                    AvailableNumbers = FormatAvailableNumbers(areaCodeAvailableNumberResponse.Numbers);
                }
                else
                {
                    AnalyticRepository.SendErrorCategory("ZenvariaPhoneSelection_GotEmptySpnList", AppModel.SelectedZenvariaPhoneNumberAreaCode);
                }
            }

            await base.InitializeAsync(parameters);
        }

        /// <summary>
        /// Keeps only entries that are exactly ten digits and formats them as 3-3-4 groups, e.g.
        /// "5551234567" becomes "555-123-4567"; entries of any other length or with non-digit
        /// characters are dropped. A null input returns null, and if every entry is dropped the
        /// page gets an empty list rather than null.
        /// </summary>
        private List<string> FormatAvailableNumbers(List<string> numbers)
        {
            List<string> retVal = null;
            if (numbers != null)
            {
                retVal = new List<string>();
                foreach (var number in numbers)
                {
                    if (number.IsDigitsOnly() && number.Length == 10)  // For formatting
                    {
                        retVal.Add(number.Substring(0,3) + "-" + number.Substring(3,3) + "-" + number.Substring(6));
                    }
                }
            }
            return retVal;
        }
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            AppModel.CurrentPage = AppPages.ChooseZenvariaPhoneNumberList;
            base.OnNavigatedTo(parameters);
        }
        #endregion XamarinFormsLifecycleMethods

        #region Command Methods

        #endregion Command Methods

        #endregion Public Methods

        #region Private Properties

        private IZenvariaPhoneNumbersForCityRepository ZenvariaPhoneNumbersForCityRepository { get; }
        private IAnalyticRepository AnalyticRepository { get; }

        #endregion Private Properties

        #region Can Execute Methods - For Commands not Delegates

        #endregion Can Execute Methods

        #region Overrides

        #endregion Overrides

        #region Private Methods
        
        private void NumberSelected(string selectedNumber)
        {
            
            // The dashed display text is turned back into digits, so the stored number is the
            // unformatted form that the confirmation page reserves.
            AppModel.ActivationInfo.ZenvariaPhoneNumber = selectedNumber.ToDigitsOnly();            
            LoggerService.HandleExceptions(async () =>
            {
                await NavigateToUri("ChooseZenvariaPhoneNumberConfirmation");
            });
        }
        #endregion Private Methods
    }
}
