/*
 * Backs a page that asks the user to update the app. During initialization it reads an OS type
 * from the navigation parameters and builds a store link from config values: the App Store id for
 * iOS, or the bundle id for Android. The update command opens that link and then asks the system
 * action repository to close the application. If no OS type was passed, or it is another enum
 * value, the link stays null and the command does nothing.
 */
using System;
using System.Threading.Tasks;
using Zenvaria.DataStructures.Enums;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Services;
using Zenvaria.ViewModels.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace Zenvaria.ViewModels.ViewModels
{
    public class UpdateAppViewModel : AppModelViewModelBase
    {
        private DelegateCommand _updateCommand;
        private string _link;

        public UpdateAppViewModel(IDeviceService deviceService,
                                  INavigationService navigationService,
                                  IPageDialogService pageDialogService,
                                  IAppModel appModel,
                                  ISystemActionRepository systemActionRepository,
                                  IConfigService configService,
                                  ISharedLibraryService sharedLibraryService,
                                  ILoggerService loggerService)
            : base(deviceService, navigationService, pageDialogService, appModel, sharedLibraryService, loggerService)
        {
            SystemActionRepository = systemActionRepository;
            ConfigService = configService;
        }

        public DelegateCommand UpdateCommand => _updateCommand ?? (_updateCommand = new DelegateCommand(Update));

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            AppModel.CurrentPage = AppPages.UpdateApp;

            base.OnNavigatedTo(parameters);
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            // The value is unboxed straight to the enum, so a parameter of any other type throws
            // InvalidCastException.
            if (parameters.ContainsKey(PARAMETER_KEY))
            {
                var osType = (OsTypeEnum)parameters[PARAMETER_KEY];

                switch (osType)
                {
                    case OsTypeEnum.IOS:
                        _link = "itms-apps://itunes.apple.com/app/id" + ConfigService.AppStoreId;
                        break;

                    case OsTypeEnum.Android:
                        _link = "market://details?id=" + ConfigService.AppBundleId;
                        break;
                }
            }

            await base.InitializeAsync(parameters);
        }

        private void Update()
        {
            // Guards against initialization that set no link, so the app is never closed without a
            // store page being opened.
            if (!String.IsNullOrEmpty(_link))
            {
                // The store URI is opened first, so the request is sent before the application
                // closes.
                Device.OpenUri(new Uri(_link));

                SystemActionRepository.CloseApplication();
            }
        }

        private ISystemActionRepository SystemActionRepository { get; }
        private IConfigService ConfigService { get; }
    }
}
