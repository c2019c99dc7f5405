/*
 * Collects an area code and a city for the phone-number search: entering a code fetches its
 * cities, the user picks one by index, and PersistSettings saves both on AppModel before opening
 * the number list. UpdateCitiesForSelectedAreaCodeCommand drives the lookup, and SelectedCityIndex
 * maps a picker position to SelectedCity. IsFormValid passes only once a three-digit code has
 * produced a non-empty city list and a city is picked. After each successful lookup,
 * CitiesRetrievedForAreaCodeEvent is published with whether any cities came back. A city chosen
 * earlier, whether held on this view model or saved on AppModel, is reselected when it appears in
 * the new list.
 */
using Zenvaria.DataStructures.Enums;
using Zenvaria.DataStructures.Models.Base;
using Zenvaria.DataStructures.Models.Cities;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.PlatformRepositories.Keyboard;
using Zenvaria.Interfaces.Repositories.Cities;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Services;
using Zenvaria.ViewModels.Events;
using Zenvaria.ViewModels.ViewModels.Base;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenvaria.ViewModels.ViewModels
{
    public class ChooseZenvariaPhoneNumberViewModel : PersistentSettingsViewModelBase
    {
        private string _selectedAreaCode;
        private List<string> _citiesForSelectedAreaCode;
        /// <summary>
        /// -1 means no city is picked, which is also what IndexOf returns for a city missing from
        /// the list.
        /// </summary>
        private int _selectedCityIndex = -1;
        private string _selectedCity;
        private DelegateCommand _infoCommand;
        private DelegateCommand<string> _updateCitiesForSelectedAreaCodeCommand;

        public ChooseZenvariaPhoneNumberViewModel(
        IDeviceService deviceService,
        INavigationService navigationService,
        IPageDialogService pageDialogService,
        IAppModel appModel,
        IKeyboardRepository keyboardRepository,
        ICitiesForAreaCodeRepository citiesForAreaCodeRepository,
        IEventAggregator eventAggregator,
        ILoggerService loggerService,
        ISharedLibraryService sharedLibraryService
        ) : base(
            deviceService,
            navigationService,
            pageDialogService,
            appModel,            
            loggerService,
            sharedLibraryService)
        {
            KeyboardRepository = keyboardRepository;
            CitiesForAreaCodeRepository = citiesForAreaCodeRepository;
            EventAggregator = eventAggregator;
        }

        #region Public Properties

        public string SelectedAreaCode
        {
            get
            {
                return _selectedAreaCode;
            }
            set
            {
                if (_selectedAreaCode == value) return;
                _selectedAreaCode = value;
                RaisePropertyChanged();
                // IsFormValid depends on the area code, so bound views need this extra
                // notification.
                RaisePropertyChanged(nameof(IsFormValid));
            }
        }
        
        public List<string> CitiesForSelectedAreaCode
        {
            get
            {
                return _citiesForSelectedAreaCode;
            }
            set
            {
                if (_citiesForSelectedAreaCode == value)
                    return;

                _citiesForSelectedAreaCode = value;
                RaisePropertyChanged();
            }
        }

        public int SelectedCityIndex
        {
            get
            {
                return _selectedCityIndex;
            }
            set
            {
                if (_selectedCityIndex == value) return;
                _selectedCityIndex = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(IsFormValid));
                
                // The setter indexes into the current list, so the cities must be assigned before
                // the index; an out-of-range value such as -1 leaves SelectedCity at its earlier
                // value.
                if (CitiesForSelectedAreaCode != null && SelectedCityIndex >= 0 && SelectedCityIndex < CitiesForSelectedAreaCode.Count)
                {
                    //Set the city only if the selected index is within range
                    SelectedCity = CitiesForSelectedAreaCode[_selectedCityIndex];
                }
            }
        }

        public string SelectedCity
        {
            get
            {
                return _selectedCity;
            }
            set
            {
                if (_selectedCity == value) return;
                _selectedCity = value;
                RaisePropertyChanged();
            }
        }

        public DelegateCommand InfoCommand => _infoCommand ?? (_infoCommand = new DelegateCommand(Info));

        public DelegateCommand<string> UpdateCitiesForSelectedAreaCodeCommand => _updateCitiesForSelectedAreaCodeCommand ?? 
            (_updateCitiesForSelectedAreaCodeCommand = new DelegateCommand<string>(UpdateCitiesForSelectedAreaCode));

        #endregion Public Properties

        #region Public Methods

        #region XamarinFormsLifecycleMethods

        #endregion XamarinFormsLifecycleMethods

        #region ViewModelLifecycleMethods
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            AppModel.CurrentPage = AppPages.ChooseZenvariaPhoneNumber;
            base.OnNavigatedTo(parameters);
        }
        #endregion ViewModelLifecycleMethods
        #endregion Public Methods

        #region Private Properties

        private IKeyboardRepository KeyboardRepository { get; }
        private ICitiesForAreaCodeRepository CitiesForAreaCodeRepository { get; }
        private IEventAggregator EventAggregator { get; }
        #endregion Private Properties

        #region Can Execute Methods - For Commands not Delegates

        #endregion Can Execute Methods

        #region Overrides
        protected override bool IsFormValid
        {
            get
            {
                // Example: "41" passes this length check, but the lookup clears its cities, so the
                // next check fails; "415" with three cities and index 0 is valid unless IsBusy is
                // set.
                if (SelectedAreaCode?.Length > 0)
                {
                    if(CitiesForSelectedAreaCode?.Any() == true && SelectedCityIndex>=0)
                    {
                        return !IsBusy;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// These two AppModel values are what the number list page reads when it initializes.
        /// </summary>
        protected override void PersistSettings()
        {
            AppModel.SelectedZenvariaPhoneNumberAreaCode = SelectedAreaCode;
            AppModel.SelectedZenvariaPhoneNumberCity = SelectedCity;

            LoggerService.HandleExceptions(async () =>
            {
                await NavigateToUri("ChooseZenvariaPhoneNumberList");
            });
        }

        #endregion Overrides

        #region Private Methods
        private void Info()
        {
            // The tap is logged before navigating, so it is recorded even if the navigation fails.
            LogControlTapping("Info icon");
            LoggerService.HandleExceptions(async () =>
            {
                await NavigateToUri("ZenvariaPhoneNumberInfoPopup");
            });
        }
        /// <summary>
        /// Runs for each area-code update from the view: it dismisses the keyboard, stores the
        /// code, then either clears the cities when the code is not three characters long or looks
        /// them up.
        /// </summary>
        private void UpdateCitiesForSelectedAreaCode(string selectedAreaCode)
        {
            //Whenever the Area code has changed, dismiss the keyboard
            KeyboardRepository.DismissKeyboard();

            SelectedAreaCode = selectedAreaCode;

            LoggerService.HandleExceptions(async () =>
            {
                // A null code also lands here, and the failure path below relies on this to reset
                // the page.
                if (SelectedAreaCode?.Length != 3)
                {
                    SelectedCityIndex = -1;
                    CitiesForSelectedAreaCode = null;
                }
                else
                {
                    int selectedAreaCodeInt;
                    // Three characters that are not a number, e.g. "4a5", return without a request
                    // and leave the previous city list in place.
                    if (!int.TryParse(SelectedAreaCode, out selectedAreaCodeInt)) return;
                    CitiesForAreaCodeResponse citiesForAreaCodeResponse = await CitiesForAreaCodeRepository.GetCitiesForAreaCode(selectedAreaCodeInt);
                    if (IsResponseCanceledOrTimedOut(citiesForAreaCodeResponse)) return;

                    if (!citiesForAreaCodeResponse.IsSuccessful)
                    {
                        // On failure an error is shown and the method calls itself with null,
                        // which in turn clears SelectedAreaCode, the index and the list.
                        ShowErrorDetails(null);
                        UpdateCitiesForSelectedAreaCode(null);
                        return;
                    }
                    CitiesForSelectedAreaCode = citiesForAreaCodeResponse.Cities;
                    // For reselection, the city already held here wins over the one saved on
                    // AppModel; IndexOf returns -1 when that city is not in the new list, which
                    // leaves the form invalid.
                    if (!string.IsNullOrEmpty(SelectedCity))
                    {
                        SelectedCityIndex = CitiesForSelectedAreaCode.IndexOf(SelectedCity);
                    }
                    else if (!string.IsNullOrEmpty(AppModel.SelectedZenvariaPhoneNumberCity))
                    {
                        SelectedCityIndex = CitiesForSelectedAreaCode.IndexOf(AppModel.SelectedZenvariaPhoneNumberCity);
                    }

                    // Published only after a successful lookup, with true when the list is
                    // non-empty.
                    EventAggregator.GetEvent<CitiesRetrievedForAreaCodeEvent>().Publish(citiesForAreaCodeResponse.Cities.Any());
                }
            });
        }

        #endregion Private Methods
    }
}
