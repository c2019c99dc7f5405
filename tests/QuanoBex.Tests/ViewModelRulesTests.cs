/*
 * Drives view models through their commands and checks where they navigate, which alerts they
 * raise and what they write into the shared app model. The constructor builds a container the way
 * the app does and fills each interface in the platform repositories namespace with an empty fake.
 * It then registers fakes that record the first argument of each navigation and alert into two
 * lists. Each test registers the network repository fakes it needs, resolves its view model,
 * executes commands and asserts on the lists and the app model. The shown fakes return completed
 * tasks and run main-thread work inline, which lets the asserts follow each Execute directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalriTo.DataStructures.Interfaces;
using Prism.DryIoc;
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Services;
using Xunit;
using Zenvaria.DataStructures.Enums;
using Zenvaria.DataStructures.Models.Cities;
using Zenvaria.DataStructures.Models.DeviceInfo;
using Zenvaria.DataStructures.Models.LteService;
using Zenvaria.DataStructures.Models.Verification.Address;
using Zenvaria.Interfaces.BleServices;
using Zenvaria.Interfaces.Extensions;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Repositories.Cities;
using Zenvaria.Interfaces.Repositories.DeviceInfo;
using Zenvaria.Interfaces.Repositories.LMS;
using Zenvaria.Interfaces.Repositories.Verification.Address;
using Zenvaria.ServiceLocator;
using Zenvaria.ViewModels.ViewModels;
using Zenvaria.ViewModels.ViewModels.Base;

namespace QuanoBex.Tests
{
    /// <summary>
    /// View models as the app's container builds them (ServicesInitializer), over fakes of the
    /// platform, the network repositories and Prism's navigation and dialogs.
    /// </summary>
    public class ViewModelRulesTests
    {
        private readonly PrismContainerExtension _container = new PrismContainerExtension();
        /// <summary>
        /// Route strings in the order they were passed to NavigateAsync.
        /// </summary>
        private readonly List<string> _navigations = new List<string>();
        /// <summary>
        /// Alert titles from DisplayAlertAsync and, in the address test, the second argument of
        /// each ConfirmAsync call.
        /// </summary>
        private readonly List<string> _dialogs = new List<string>();
        private readonly IAppModel _appModel = Fakes.NewAppModel();

        public ViewModelRulesTests()
        {
            // Navigation preferences are static and outlive a test instance, so they are cleared
            // first; otherwise a preference set by one test, as the known-device test does, would
            // steer another test's navigation.
            NavigationPreferencesViewModelBase.ResetNavigationPreferences();
            // Collects each interface in the app model's assembly whose namespace starts with the
            // platform repositories prefix, plus the two repositories listed, so they are
            // registered before ServicesInitializer runs.
            var platform = typeof(IAppModel).Assembly.GetTypes()
                .Where(t => t.IsInterface && t.Namespace.StartsWith("Zenvaria.Interfaces.PlatformRepositories"))
                .Concat(new[] { typeof(ICslRepository), typeof(ICrashlyticsRepository) });
            foreach (var type in platform)
                _container.RegisterInstance(type, typeof(Fake<>).MakeGenericType(type).GetMethod("Of").Invoke(null, new object[] { Array.Empty<(string, Func<object[], object>)>() }));
            ServicesInitializer.InitializeServices(_container, _container);

            // The same instance the tests read, so whatever a view model writes to it is visible
            // to the asserts.
            _container.RegisterInstance<IAppModel>(_appModel);
            _container.RegisterInstance<IEventAggregator>(new EventAggregator());
            // Runs the queued action at once on the calling thread, so main-thread updates land
            // before the command returns.
            _container.RegisterInstance<IDeviceService>(Fake<IDeviceService>.Of(("BeginInvokeOnMainThread", a => { ((Action)a[0])(); return null; })));
            // Records the route, the first argument; a completed task with a null result is all
            // the view models get back.
            _container.RegisterInstance<INavigationService>(Fake<INavigationService>.Of(("NavigateAsync", a =>
            {
                _navigations.Add((string)a[0]);
                return Task.FromResult<INavigationResult>(null);
            })));
            // Keeps only the alert title, the first argument, and returns a completed task.
            _container.RegisterInstance<IPageDialogService>(Fake<IPageDialogService>.Of(("DisplayAlertAsync", a => { _dialogs.Add((string)a[0]); return Task.CompletedTask; })));
            _container.RegisterInstance<IZenvariaBleStatusService>(Fake<IZenvariaBleStatusService>.Of());
            _container.RegisterInstance<IPushServerRepository>(Fake<IPushServerRepository>.Of());
        }

        private T Resolve<T>() => _container.Resolve<T>();

        [Fact]
        public void ChooseZenvariaPhoneNumber_ProceedNeedsAThreeDigitAreaCodeWithCitiesAndAChosenCity()
        {
            // Records every area code looked up; only 925 gets status 200 with two cities, and any
            // other code gets status 500.
            var asked = new List<int>();
            _container.RegisterInstance<ICitiesForAreaCodeRepository>(Fake<ICitiesForAreaCodeRepository>.Of(("GetCitiesForAreaCode", a =>
            {
                asked.Add((int)a[0]);
                return Task.FromResult((int)a[0] == 925
                    ? new CitiesForAreaCodeResponse { Status = 200, Cities = new List<string> { "Concord", "Danville" } }
                    : new CitiesForAreaCodeResponse { Status = 500 });
            })));
            var vm = Resolve<ChooseZenvariaPhoneNumberViewModel>();
            bool? citiesFound = null;
            Resolve<IEventAggregator>().GetEvent<Zenvaria.ViewModels.Events.CitiesRetrievedForAreaCodeEvent>().Subscribe(found => citiesFound = found);

            // Two digits are too short: no lookup is made and Proceed stays disabled.
            vm.UpdateCitiesForSelectedAreaCodeCommand.Execute("92");
            Assert.Empty(asked);
            Assert.False(vm.ProceedCommand.CanExecute(null));

            // 925 returns Concord and Danville and publishes true on the cities event, yet Proceed
            // still waits for a city; index 1 then picks Danville.
            vm.UpdateCitiesForSelectedAreaCodeCommand.Execute("925");
            Assert.Equal(new[] { "Concord", "Danville" }, vm.CitiesForSelectedAreaCode);
            Assert.True(citiesFound);
            Assert.False(vm.ProceedCommand.CanExecute(null));
            vm.SelectedCityIndex = 1;
            Assert.Equal("Danville", vm.SelectedCity);
            Assert.True(vm.ProceedCommand.CanExecute(null));

            vm.ProceedCommand.Execute(null);
            Assert.Equal("925", _appModel.SelectedZenvariaPhoneNumberAreaCode);
            Assert.Equal("Danville", _appModel.SelectedZenvariaPhoneNumberCity);
            Assert.Equal(new[] { "ChooseZenvariaPhoneNumberList" }, _navigations);

            // A failed lookup shows an error and clears the choice.
            vm.UpdateCitiesForSelectedAreaCodeCommand.Execute("212");
            // The 500 status raises the only alert of this test.
            Assert.Single(_dialogs);
            Assert.Null(vm.CitiesForSelectedAreaCode);
            Assert.Equal(-1, vm.SelectedCityIndex);
            Assert.False(vm.ProceedCommand.CanExecute(null));
        }

        /// <summary>
        /// The device lookup answers with the given status and partner id, and the LTE status
        /// carries lte/live parameters only when lteRegistered is set. Called again mid-test, it
        /// registers new fakes before resolving a new view model.
        /// </summary>
        private QrCodeNotWorkingViewModel TeloIdScreen(int status, string partnerId = "ZENVARIA_VIP_ca", bool lteRegistered = false)
        {
            _container.RegisterInstance<IDeviceInfoRepository>(Fake<IDeviceInfoRepository>.Of(("GetDeviceInfoAsync", a =>
                Task.FromResult(new DeviceInfoResponse { Status = status, PartnerId = partnerId, Service = "VIP" }))));
            var parameters = lteRegistered ? new Dictionary<string, string> { ["connection_type"] = "lte", ["zenvaria_service_status"] = "live" } : new Dictionary<string, string>();
            _container.RegisterInstance<ILteManagerRepository>(Fake<ILteManagerRepository>.Of(("GetStatusAsync", a =>
                Task.FromResult(new LteServiceResponse { Status = 200, Parameters = parameters }))));
            return Resolve<QrCodeNotWorkingViewModel>();
        }

        /// <summary>
        /// Setting both phone number and password is what these tests treat as signed in.
        /// </summary>
        private void SignIn()
        {
            _appModel.ExistingAccountPhoneNumber = "5551234567";
            _appModel.ExistingAccountPassword = "pw";
        }

        [Fact]
        public void VerifyTeloDeviceId_NewDevicesGoToTheTermsAndBadIdsStay()
        {
            var vm = TeloIdScreen(status: 200);
            // The dash makes the code invalid: Proceed is disabled, and executing it anyway raises
            // the invalid-code alert without navigating.
            vm.TeloCode = "AB-1234";
            Assert.False(vm.ProceedCommand.CanExecute(null));
            vm.ProceedCommand.Execute(null);
            Assert.Equal(new[] { "Invalid activation code" }, _dialogs);
            Assert.Empty(_navigations);

            // Lower case is accepted and stored upper-cased as AB12C34; status 200 marks a new
            // device, which leads to the terms.
            vm.TeloCode = "ab12c34";
            Assert.True(vm.ProceedCommand.CanExecute(null));
            vm.ProceedCommand.Execute(null);
            Assert.Equal(new[] { "TermsAndConditions" }, _navigations);
            Assert.Equal("AB12C34", _appModel.ActivationInfo.DeviceCode);
            Assert.Equal("ZENVARIA_VIP_ca", _appModel.ActivationInfo.DeviceInfo.PartnerId);
            Assert.Equal("en-CA-zenvaria", _appModel.UserLocale);

            // Signed in, a device that is not activated yet is refused.
            _navigations.Clear();
            SignIn();
            // Same 200 status and code as before; only the signed-in state differs, and now the
            // device is refused with an alert.
            vm.ProceedCommand.Execute(null);
            Assert.Equal("Device ID Issue", _dialogs.Last());
            Assert.Empty(_navigations);
        }

        [Fact]
        public void VerifyTeloDeviceId_KnownDevicesGoToLoginOrWhereTheOriginLeads()
        {
            // The unauthorized partner status marks a known device; while signed out, it leads to
            // the login route.
            var vm = TeloIdScreen(status: StatusPartnerUnauthorized);
            vm.TeloCode = "AB12C34";
            vm.ProceedCommand.Execute(null);
            Assert.Equal("/NavigationPage/StartHere/Login", _navigations.Last());

            // After a login (the pref LoginViewModel sets), the dashboard.
            SignIn();
            NavigationPreferencesViewModelBase.SetNavigationPref<VerifyTeloDeviceIdViewModelBase>(AppPages.Login);
            vm.ProceedCommand.Execute(null);
            Assert.Equal("/NavigationPage/Dashboard", _navigations.Last());

            // From the base's status, a cancelled connecting dialog (no answer) leads to the dashboard only.
            NavigationPreferencesViewModelBase.SetNavigationPref<VerifyTeloDeviceIdViewModelBase>(AppPages.TeloStatus);
            _appModel.ActivationInfo.AddFeature(ProductFeaturesEnum.TeloAir2);
            // Cleared so the next assert proves exactly one navigation happened.
            _navigations.Clear();
            vm.ProceedCommand.Execute(null);
            Assert.Equal(new[] { "/NavigationPage/Dashboard" }, _navigations);

            // From the LTE setup, with no camera: the manual entry; with a registered adapter: its status.
            NavigationPreferencesViewModelBase.SetNavigationPref<VerifyTeloDeviceIdViewModelBase>(AppPages.LteStatus);
            _appModel.HasNoCamera = true;
            vm.ProceedCommand.Execute(null);
            Assert.Equal("/NavigationPage/Dashboard/LteQrCodeNotWorking", _navigations.Last());

            // The new view model still sees the LteStatus preference, since preferences are
            // static, and HasNoCamera is still true; the registered lte/live parameters send it to
            // the LTE status instead, after which the activation info reports an LTE adapter
            // feature.
            vm = TeloIdScreen(status: StatusPartnerUnauthorized, lteRegistered: true);
            vm.TeloCode = "AB12C34";
            vm.ProceedCommand.Execute(null);
            Assert.Equal("/NavigationPage/Dashboard/LteStatus", _navigations.Last());
            Assert.True(_appModel.ActivationInfo.HasLteAdapterFeature());
            // No alert was raised at any point in this test.
            Assert.Empty(_dialogs);
        }

        [Fact]
        public void ServiceAddress_ThePostalCodeRequeriesItsCheckAndCorrectionsThatChangeNothingEndInTheDialog()
        {
            var sent = 0;
            // Verified stays false until the sixth call (++sent > 5), and every answer carries the
            // same San Ramon city correction; with only two calls made, verification never passes
            // and the loop ends on the repeated correction.
            _container.RegisterInstance<IAddressVerificationRepository>(Fake<IAddressVerificationRepository>.Of(("VerifyAddressAsync", a => Task.FromResult(
                new AddressVerificationResponse { Verified = ++sent > 5, Corrections = new Correction { Address = new Address { City = "San Ramon" } } }))));
            // Records the second argument as the dialog title and answers false, declining the
            // confirmation.
            _container.RegisterInstance<IUserDialogRepository>(Fake<IUserDialogRepository>.Of(("ConfirmAsync", a => { _dialogs.Add((string)a[1]); return Task.FromResult(false); })));
            var vm = Resolve<ServiceAddressViewModel>();
            var requeried = 0;
            // Counts requery events on the postal code check command.
            vm.VerifyPostalCodeCommand.CanExecuteChanged += (s, e) => requeried++;
            // A single postal code change raises exactly one CanExecuteChanged.
            vm.PostalCode = "94583";
            Assert.Equal(1, requeried);

            vm.ProceedCommand.Execute(null);
            Assert.Equal(2, sent);  // the city corrected once, then the same correction ends the loop
            Assert.Equal(new[] { "Possibly Invalid Address" }, _dialogs);
            // Declining the confirmation leaves the view model on this screen.
            Assert.Empty(_navigations);  // Review
        }

        /// <summary>
        /// Aliases the library's unauthorized partner status for the known-device tests.
        /// </summary>
        private const int StatusPartnerUnauthorized = Zenvaria.DataStructures.Models.Base.StatusPartner.Unauthorized;
    }
}
