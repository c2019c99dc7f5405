/*
 * Edits the service address for activation on a private Address copy, so the stored ActivationInfo
 * address changes only when the form is saved. InitializeAsync copies the stored address into the
 * form, blanks the plus-4 code, loads the device country's states or provinces and then selects
 * the stored one. Each editable property writes through to the copy and re-raises IsFormValid. A
 * valid postal code enables a lookup that fills an empty city and state. PersistSettings sends the
 * address for verification, applies corrections, asks about a still-rejected address and then
 * moves on to choosing a phone number.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

using Zenvaria.DataStructures.Models.States;
using Zenvaria.DataStructures.Models.Verification.Address;
using Zenvaria.DataStructures.Models.Verification.ZipCode;
using Zenvaria.Interfaces.Extensions;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Repositories.States;
using Zenvaria.Interfaces.Repositories.Verification.Address;
using Zenvaria.Interfaces.Repositories.Verification.ZipCode;
using Zenvaria.Interfaces.Services;
using Zenvaria.ViewModels.ViewModels.Base;

using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

using Newtonsoft.Json;

namespace Zenvaria.ViewModels.ViewModels
{
  public class ServiceAddressViewModel : PersistentSettingsViewModelBase
  {
    /// <summary>
    /// Working copy behind the form's text properties; its values reach AppModel only in
    /// PersistSettings.
    /// </summary>
    private Address _address = new Address();

    private SupportedStateOrProvince _selectedStateOrProvince;
    private List<SupportedStateOrProvince> _states;

    public ServiceAddressViewModel(IDeviceService deviceService,
                                   INavigationService navigationService,
                                   IPageDialogService pageDialogService,
                                   IAppModel appModel,
                                   ISupportedStatesAndProvincesRepository supportedStatesAndProvincesRepository,
                                   IZipCodeVerificationRepository zipCodeVerificationRepository,
                                   IAddressVerificationRepository addressVerificationRepository,
                                   IUserDialogRepository userDialogRepository,
                                   IAnalyticRepository analyticRepository,
                                   ILoggerService loggerService,
                                   ISharedLibraryService sharedLibraryService)
                                   : base(deviceService, navigationService, pageDialogService, appModel, loggerService, sharedLibraryService)
    {
      SupportedStatesAndProvincesRepository = supportedStatesAndProvincesRepository;
      ZipCodeVerificationRepository = zipCodeVerificationRepository;
      AddressVerificationRepository = addressVerificationRepository;
      UserDialogRepository = userDialogRepository;
      AnalyticRepository = analyticRepository;
    }


    private ISupportedStatesAndProvincesRepository SupportedStatesAndProvincesRepository { get; }
    private IZipCodeVerificationRepository ZipCodeVerificationRepository { get; }
    private IAddressVerificationRepository AddressVerificationRepository { get; }
    private IUserDialogRepository UserDialogRepository { get; }
    private IAnalyticRepository AnalyticRepository { get; }


    public string StreetAddress
    {
      get => _address.StreetAddress;
      set
      {
        if (_address.StreetAddress == value)
          return;

        _address.StreetAddress = value;
        RaisePropertyChanged(nameof(StreetAddress));
        RaisePropertyChanged(nameof(IsFormValid));
      }
    }

    public string StreetAddress2
    {
      get => _address.StreetAddress2;
      set
      {
        if (_address.StreetAddress2 == value)
          return;

        _address.StreetAddress2 = value;
        RaisePropertyChanged(nameof(StreetAddress2));
        RaisePropertyChanged(nameof(IsFormValid));
      }
    }

    /// <summary>
    /// Falls back to Undefined when any link from AppModel down to the device country is null, so
    /// the view can bind before activation info is loaded.
    /// </summary>
    public DataStructures.Models.States.SupportedCountry.PostalCodeTypes PostalCodeType => AppModel?.ActivationInfo?.DeviceInfo?.DeviceCountry()?.PostalCodeType ?? DataStructures.Models.States.SupportedCountry.PostalCodeTypes.Undefined;

    public string PostalCode
    {
      get => _address.PostalCode;
      set
      {
        if (_address.PostalCode == value)
          return;

        _address.PostalCode = value;
        RaisePropertyChanged(nameof(PostalCode));
        // IsPostalCodeValid is raised here so VerifyPostalCodeCommand, which observes it,
        // re-evaluates whether it can run.
        RaisePropertyChanged(nameof(IsPostalCodeValid));
        RaisePropertyChanged(nameof(IsFormValid));
      }
    }

    public string ZipPlus4
    {
      get => _address.Zip4;
      set
      {
        if (_address.Zip4 == value)
          return;
        {
          _address.Zip4 = value;
          RaisePropertyChanged(nameof(ZipPlus4));
          RaisePropertyChanged(nameof(IsFormValid));
        }
      }
    }

    public string City
    {
      get => _address.City;
      set
      {
        if (_address.City == value)
          return;
        {
          _address.City = value;
          RaisePropertyChanged(nameof(City));
          RaisePropertyChanged(nameof(IsFormValid));
        }
      }
    }

    public SupportedStateOrProvince SelectedStateOrProvince
    {
      get => _selectedStateOrProvince;
      set
      {
        if (_selectedStateOrProvince == value)
          return;

        _selectedStateOrProvince = value;
        RaisePropertyChanged(nameof(SelectedStateOrProvince));

        // The address keeps just the abbreviation, so a null selection leaves StateOrProvince null
        // and IsFormValid false.
        _address.StateOrProvince = _selectedStateOrProvince?.Abbreviation;
        RaisePropertyChanged(nameof(IsFormValid));
      }
    }

    public List<SupportedStateOrProvince> StatesOrProvinces
    {
      get => _states;
      set
      {
        if (_states == value)
          return;

        _states = value;

        // Replacing the list drops the old selection, so SelectedStateOrProvince must be set after
        // StatesOrProvinces, as InitializeAsync does.
        SelectedStateOrProvince = null;

        RaisePropertyChanged(nameof(StatesOrProvinces));
      }
    }

    /// <summary>
    /// Prism's ObservesCanExecute ties the command's enabled state to IsPostalCodeValid change
    /// notifications.
    /// </summary>
    public DelegateCommand<string> VerifyPostalCodeCommand => _verifyPostalCodeCommand ?? (_verifyPostalCodeCommand = new DelegateCommand<string>(VerifyPostalCode).ObservesCanExecute(() => IsPostalCodeValid));
    private DelegateCommand<string> _verifyPostalCodeCommand;

    public override async Task InitializeAsync(INavigationParameters parameters)
    {
      _address.Copy(AppModel.ActivationInfo.Address);

      // The plus-4 extension always starts blank on this page, whatever the stored address held.
      _address.Zip4 = "";

      // A null property name tells bindings that every property changed, which refreshes all
      // fields after the bulk copy.
      RaisePropertyChanged(null);

      StatesOrProvinces = await SupportedStatesAndProvincesRepository.GetSupportedStatesOrProvincesAsync(AppModel.ActivationInfo.DeviceInfo.DeviceCountry());
      // Matches the stored abbreviation within the same country's list; this must follow the list
      // assignment, which resets the selection to null.
      SelectedStateOrProvince = await SupportedStatesAndProvincesRepository.GetSupportedStateOrProvinceFromAbbreviationAsync(AppModel.ActivationInfo.DeviceInfo.DeviceCountry(), AppModel.ActivationInfo.Address.StateOrProvince);

      await base.InitializeAsync(parameters);
    }

    public override void OnNavigatedTo(INavigationParameters parameters)
    {
      AppModel.CurrentPage = DataStructures.Enums.AppPages.ServiceAddress;
      base.OnNavigatedTo(parameters);
    }

    /// <summary>
    /// StreetAddress2 and ZipPlus4 are not checked, so they may stay empty; the form also counts as
    /// invalid while busy.
    /// </summary>
    protected override bool IsFormValid => (StreetAddress?.Length ?? 0) > 0
                                        && IsPostalCodeValid
                                        && (City?.Length ?? 0) > 0
                                        && SelectedStateOrProvince != null
                                        && !IsBusy;

    protected override void PersistSettings()
    {
      LoggerService.HandleExceptions(async () =>
      {
        AddressVerificationResponse response = null;

        var needToVerifyAgain = false;

        // Loops while the service rejects the address but sends corrections that change it, so the
        // corrected address is verified again before moving on.
        do
        {
          // Snapshot of the address as sent, compared with the corrected address below to tell
          // whether the corrections changed anything.
          var sentAddress = JsonConvert.SerializeObject(_address);
          response = await AddressVerificationRepository.VerifyAddressAsync(_address);

          // A canceled or timed-out request leaves without saving or navigating.
          if (IsResponseCanceledOrTimedOut(response))
            return;

          if (response?.Corrections?.Address?.AnyAssignedProperties() == true)
          {
            _address.CopyIfAssigned(response.Corrections.Address);
            // Null refreshes every binding, since corrections may touch any field.
            RaisePropertyChanged(null);
          }

          // The stored address takes the form's values, corrections included, after every
          // response, even if the user later chooses Review.
          AppModel.ActivationInfo.Address.Copy(_address);

          // A rejected response without corrections, or whose corrections leave the address as it was
          // sent, ends the loop and falls through to the confirm dialog below.
          needToVerifyAgain = (response?.Verified == false) && (response.Corrections?.Address?.AnyAssignedProperties() == true) && JsonConvert.SerializeObject(_address) != sentAddress;

          // Example: City "Springfeld" is sent and the reply is unverified with City
          // "Springfield"; the snapshots differ, so continue jumps to the while test and the
          // corrected address is sent again. If that reply is unverified with the same City, the
          // snapshots match and the loop ends at the dialog.
          if (needToVerifyAgain)
            continue;

          if (response?.Verified == false)
          {
            var cancellationTokenSource = new System.Threading.CancellationTokenSource();
            var proceed = await UserDialogRepository.ConfirmAsync("There may be an error in the provided address. Would you like to review your entries or proceed?",
                                                                  "Possibly Invalid Address",
                                                                  "Proceed",
                                                                  "Review",
                                                                  cancellationTokenSource.Token);

            // Review returns and leaves the user on the form; Proceed falls through to navigation.
            if (!proceed)
              return;
          }

          // Reached once per call, only after re-verification has stopped, so the while test that
          // follows is false.
          await NavigateToUri("ChooseZenvariaPhoneNumber");

        } while (needToVerifyAgain);


      });
    }

    /// <summary>
    /// IsBusy is one of IsFormValid's terms, so bindings must re-read validity whenever it changes.
    /// </summary>
    protected override void OnIsBusyChanged()
    {
      base.OnIsBusyChanged();
      RaisePropertyChanged(nameof(IsFormValid));
    }

    /// <summary>
    /// Also gates VerifyPostalCodeCommand and is one of IsFormValid's terms.
    /// </summary>
    private bool IsPostalCodeValid => PostalCode.IsValidUSorCanadianZipCode();

    /// <summary>
    /// Looks up the bound PostalCode property and fills City and the state selection only when City
    /// is blank, so typed values are never overwritten.
    /// </summary>
    private void VerifyPostalCode(string newZipCode)
    {
      LoggerService.HandleExceptions(async () =>
      {
        try
        {
          // only do the autofill if we don't already have city information
          if (!string.IsNullOrWhiteSpace(City))
            return;

          // While busy, IsFormValid reads false, blocking saving during the lookup.
          SetIsBusy();

          var response = await ZipCodeVerificationRepository.VerifyZipCodeAsync(PostalCode);

          if (IsResponseCanceledOrTimedOut(response))
            return;

          // An unsuccessful lookup leaves City and the selection untouched.
          if (!response.IsSuccessful)
            return;

          City = response.City;
          // The returned abbreviation is resolved against the device country's supported list, so
          // it can land in SelectedStateOrProvince.
          SelectedStateOrProvince = await SupportedStatesAndProvincesRepository.GetSupportedStateOrProvinceFromAbbreviationAsync(AppModel.ActivationInfo.DeviceInfo.DeviceCountry(), response.StateOrProvince);

        }
        catch (Exception exception)
        {
          LoggerService.Exception(exception);
        }
        finally
        {
          // Runs on every exit from the try, including the early returns and exceptions, so a
          // canceled or failed lookup still clears busy.
          ClearIsBusy();
        }
      });
    }
  }
}
