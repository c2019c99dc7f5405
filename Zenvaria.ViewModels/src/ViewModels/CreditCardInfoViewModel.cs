/*
 * Hosts a web page for entering credit card details and reacts to the result that page reports.
 * OnNavigatedTo takes the page URL from the navigation parameters. ResponseCallback hands
 * ZenvariaWebView_OnResponse to the view, so the web content can report back with a message
 * string. A message of exactly "success" logs the result, sends an analytics event and replaces
 * the navigation stack with the next setup page. Any other message is logged as fatal and shown in
 * an error dialog.
 */
using Zenvaria.DataStructures.Enums;
using Zenvaria.Interfaces.Extensions;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.PlatformRepositories.SystemInfo;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Services;
using Zenvaria.ViewModels.ViewModels.Base;
using Prism.Navigation;
using Prism.Services;
using System;

namespace Zenvaria.ViewModels.ViewModels
{
    public class CreditCardInfoViewModel : AppModelViewModelBase
    {
        #region Constructor

        public CreditCardInfoViewModel(
            IDeviceService deviceService,
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            IAppModel appModel,
            IAnalyticRepository analyticRepository,
            ISharedLibraryService sharedLibraryService,
            ILoggerService loggerService,
            ISystemInfoRepository systemInfoRepository,
            IUserPermissionRepository userPermissionRepository)
            : base(deviceService,
                  navigationService,
                  pageDialogService,
                  appModel,
                  sharedLibraryService,
                  loggerService)
        {
            AnalyticRepository = analyticRepository;
            SystemInfoRepository = systemInfoRepository;
            UserPermissionRepository = userPermissionRepository;
        }

        #endregion

        #region Properties

        private IAnalyticRepository AnalyticRepository { get; }

        private ISystemInfoRepository SystemInfoRepository { get; }

        private IUserPermissionRepository UserPermissionRepository { get; }

        private string _url;
        public string Url
        {
            get => _url;
            set
            {
                if (_url == value) return;
                _url = value;
                RaisePropertyChanged(nameof(Url));
            }
        }

        /// <summary>
        /// The build number is read from SystemInfoRepository on every get; nothing is cached.
        /// </summary>
        public string AppBuildNumber => SystemInfoRepository.GetBuildNumber();

        /// <summary>
        /// Converting the method group creates a new delegate bound to ZenvariaWebView_OnResponse
        /// each time this property is read.
        /// </summary>
        public Action<string> ResponseCallback => ZenvariaWebView_OnResponse;

        #endregion Properties

        #region Methods

        public void ZenvariaWebView_OnResponse(string message)
        {
            LoggerService.HandleExceptions(
                async () =>
                {
                    // Only the exact, case-sensitive string "success" counts; "Success", null or
                    // any error text takes the failure branch.
                    var success = message == "success";
                    // The outcome is logged before branching, so both paths record it.
                    SharedLibraryService.LogTelosetupCreditCardResult(success);

                    if (success)
                    {
                        NavigateToNextPage();
                    }
                    else
                    {
                        SharedLibraryService.LogFatalMessage(message);
                        // An empty or whitespace message is replaced with "-" so the dialog still
                        // has a body; the fatal log above has already received the original text.
                        if (string.IsNullOrWhiteSpace(message))
                            message = "-";
                        await DisplayDialog("An error occured", message, "OK");
                    }
                });
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            AppModel.CurrentPage = AppPages.CreditCardInfo;
            // Url stays unchanged when the key is absent, and becomes null when the stored value
            // is not a string.
            if (parameters.ContainsKey(PARAMETER_KEY))
                Url = parameters[PARAMETER_KEY] as string;
            base.OnNavigatedTo(parameters);
        }

        private void NavigateToNextPage()
        {
            // The analytics event is sent before navigation begins, so it is recorded even if
            // navigation then fails inside HandleExceptions.
            AnalyticRepository.SendEvent("ZenvariaAddedCreditCard", null);

            LoggerService.HandleExceptions(
                async () =>
                {
                    // Accounts with the PhoneGenie feature enter the LTE QR code flow: a device
                    // without a camera goes to LteQrCodeNotWorking, a missing camera permission
                    // leads to PermissionForCamera, and otherwise the user reaches ScanLteQrCode.
                    // All other accounts go to ChooseProductFeatures. Every target is an absolute
                    // /NavigationPage URI, which in Prism resets the stack, so back navigation
                    // cannot return to the card page.
                    if (AppModel.ActivationInfo.HasPhoneGenieFeature())
                    {
                        if (AppModel.HasNoCamera)
                        {
                            await NavigateToNewRootUri("/NavigationPage/LteQrCodeNotWorking");
                        }
                        else if (await UserPermissionRepository.NeedsCameraPermissionAsync())
                        {
                            await NavigateToNewRootUri("/NavigationPage/PermissionForCamera");
                        }
                        else
                        {
                            await NavigateToNewRootUri("/NavigationPage/ScanLteQrCode");
                        }
                    }
                    else
                    {
                        await NavigateToNewRootUri("/NavigationPage/ChooseProductFeatures");
                    }
                });
        }

        #endregion Methods
    }
}
