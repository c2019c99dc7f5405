/*
 * Marks the voice message page as current on arrival. When the settings are persisted, it starts
 * navigation to ConfirmVoiceMessage and then hands over to the base PersistSettings. The base
 * constructor of PersistentSettingsViewModelBase takes the logger before the shared library
 * service, the reverse of the other base classes here.
 */
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Services;
using Zenvaria.DataStructures.Enums;
using Zenvaria.ViewModels.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace Zenvaria.ViewModels.ViewModels
{
    public class PlayVoiceMessageViewModel : PersistentSettingsViewModelBase
    {
        public PlayVoiceMessageViewModel(
            IDeviceService deviceService,
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            IAppModel appModel,
            ISharedLibraryService sharedLibraryService,
            ILoggerService loggerService) :
            base(
            deviceService,
            navigationService,
            pageDialogService,
            appModel,
            loggerService,
            sharedLibraryService)
        {}

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            AppModel.CurrentPage = AppPages.PlayVoiceMessage;
            base.OnNavigatedTo(parameters);
        }

        protected override void PersistSettings()
        {
            // The navigation call comes first and is not awaited; the base persistence runs right
            // after it.
            LoggerService.HandleExceptions(async () => { await NavigateToUri("ConfirmVoiceMessage"); });

            base.PersistSettings();
        }
    }
}
