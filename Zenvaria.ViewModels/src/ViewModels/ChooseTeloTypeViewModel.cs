/*
 * Lets the user pick which device model to set up and routes them by that choice, using the
 * navigation preference stored for VerifyTeloDeviceIdViewModelBase to tell whether they came from
 * the device-ID verification page. Each arrival on the page removes any TeloAir2 feature from the
 * shared ActivationInfo, so the choice starts fresh. Picking TeloAir2 adds that feature and goes
 * to GetNearbyTeloAir2. Picking the other model either refuses the choice and goes back, or opens
 * QrCodeNotWorking, depending on the same preference.
 */
using Zenvaria.DataStructures.Enums;
using Zenvaria.Interfaces.Extensions;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Services;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.ViewModels.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;

namespace Zenvaria.ViewModels.ViewModels
{
    public class ChooseTeloTypeViewModel : AppModelViewModelBase
    {
        private DelegateCommand _teloAir2Command;
        private DelegateCommand _gouldCommand;

        public ChooseTeloTypeViewModel(
        IDeviceService deviceService,
        INavigationService navigationService,
        IPageDialogService pageDialogService,
        IAppModel appModel,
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
        }

        #region Public Properties
        /// <summary>
        /// Both commands are created on first access and then reused, so bindings always see the
        /// same instance.
        /// </summary>
        public DelegateCommand TeloAir2Command => _teloAir2Command ?? (_teloAir2Command = new DelegateCommand(ChooseTeloAir2));
        public DelegateCommand GouldCommand => _gouldCommand ?? (_gouldCommand = new DelegateCommand(ChooseGould));

        #endregion Public Properties

        #region Public Methods

        #region XamarinFormsLifecycleMethods

        #endregion XamarinFormsLifecycleMethods

        #region ViewModelLifecycleMethods
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            AppModel.CurrentPage = AppPages.ChooseTeloType;

            // Removed before base.OnNavigatedTo so that coming back to this page leaves no earlier
            // TeloAir2 choice in ActivationInfo.
            AppModel.ActivationInfo.RemoveFeature(ProductFeaturesEnum.TeloAir2);

            base.OnNavigatedTo(parameters);
        }
        #endregion ViewModelLifecycleMethods
        #endregion Public Methods

        #region Private Properties

        #endregion Private Properties

        #region Can Execute Methods - For Commands not Delegates

        #endregion Can Execute Methods

        #region Overrides

        #endregion Overrides

        #region Private Methods
        private void ChooseTeloAir2()
        {
            // Null when no preference was stored, which sends the code to the else branch just
            // like any other previous page.
            AppPages? previousPage = this.GetNavigationPref<VerifyTeloDeviceIdViewModelBase>(DefaultOverrideName);
            if (previousPage.HasValue && previousPage == AppPages.VerifyTeloDeviceId)
            {
                //Entered from VerifyTeloDeviceId page so use missing QR code path
                AppModel.ActivationInfo.AddFeature(ProductFeaturesEnum.TeloAir2);
                NavigateToGetNearbyTeloAir2();
            }
            else
            {
                // Outside the verification path the features are cleared first, so TeloAir2 is the
                // only one left; the verification path keeps the features already gathered and
                // only adds this one.
                AppModel.ActivationInfo.ClearProductFeatures().AddFeature(ProductFeaturesEnum.TeloAir2);
                NavigateToGetNearbyTeloAir2();
            }
        }

        private void NavigateToGetNearbyTeloAir2()
        {
            LoggerService.HandleExceptions(async () =>
            {
                await NavigateToUri("GetNearbyTeloAir2");
            });
        }

        private void ChooseGould()
        {
            AppPages? previousPage = this.GetNavigationPref<VerifyTeloDeviceIdViewModelBase>(DefaultOverrideName);
            // Coming from the verification page, this model is refused: the dialog is awaited
            // before GoBack, so the user returns only after dismissing it.
            if (previousPage.HasValue && previousPage == AppPages.VerifyTeloDeviceId)
            {
                LoggerService.HandleExceptions(async () =>
                {
                    await DisplayDialog("Error", "Your version of Telo does not support this.", "OK");
                    await GoBack();
                });
            }
            else
            {
                LoggerService.HandleExceptions(async () =>
                {
                    await NavigateToUri("QrCodeNotWorking");
                });
            }
        }
        #endregion Private Methods
    }
}
