/*
 * Presents two mutually exclusive product options that are backed by one feature flag on the
 * shared AppModel.ActivationInfo. The view model keeps no selection state of its own, so the tiles
 * show whatever earlier screens left on the activation info. Arrival records the current page, and
 * accepting navigates onward with any exception handed to the logger service.
 */
using Zenvaria.DataStructures.Enums;
using Zenvaria.Interfaces.Extensions;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Services;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.ViewModels.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;

namespace Zenvaria.ViewModels.ViewModels
{
    /// <summary>
    /// Product features screen; accepting moves on to the connection type choice.
    /// </summary>
    public class ChooseProductFeaturesViewModel : AppModelViewModelBase
    {
        /// <summary>
        /// Null until AcceptProductFeatureCommand is first read; after that, the same instance is
        /// returned to every binding.
        /// </summary>
        private DelegateCommand _acceptProductFeatureCommand;
        public ChooseProductFeaturesViewModel(
            IDeviceService deviceService,
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            IAppModel appModel,
            ILoggerService loggerService,
            ISharedLibraryService sharedLibraryService,
            IUserPermissionRepository userPermissionRepository
            )
            : base(
            deviceService,
            navigationService,
            pageDialogService,
            appModel,            
            sharedLibraryService,
            loggerService)
        {
            UserPermissionRepository = userPermissionRepository;
        }

        #region Public Properties

        /// <summary>
        /// The two tiles are one choice, kept as the LTE adapter feature on the activation info:
        /// checking either one unchecks the other.
        /// </summary>
        public bool TeloSelected
        {
            // Derived as the negation. Setting TeloSelected to true sets TeloAndLteSelected to
            // false, which removes GtcLteAdapter; setting it to false adds the feature.
            get => !TeloAndLteSelected;
            set => TeloAndLteSelected = !value;
        }

        public bool TeloAndLteSelected
        {
            // There is no backing field, so each read asks the activation info and a change made
            // elsewhere shows on the next read, though without a notification.
            get => AppModel.ActivationInfo.HasLteAdapterFeature();
            set
            {
                // When the value is unchanged, this skips both the add or remove call and the
                // notifications.
                if (TeloAndLteSelected == value) return;
                if (value)
                    AppModel.ActivationInfo.AddFeature(ProductFeaturesEnum.GtcLteAdapter);
                else
                    AppModel.ActivationInfo.RemoveFeature(ProductFeaturesEnum.GtcLteAdapter);
                // Both names are raised because TeloSelected is computed from this flag; without
                // the second one, the other tile would keep its old check state.
                RaisePropertyChanged(nameof(TeloAndLteSelected));
                RaisePropertyChanged(nameof(TeloSelected));
            }
        }

        #endregion Public Properties

        #region Public Methods

        #region XamarinFormsLifecycleMethods

        #endregion XamarinFormsLifecycleMethods

        #region ViewModelLifecycleMethods
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // The page is recorded before the base handler runs.
            AppModel.CurrentPage = AppPages.ChooseProductFeatures;
            base.OnNavigatedTo(parameters);
        }
        public DelegateCommand AcceptProductFeatureCommand => _acceptProductFeatureCommand ?? (_acceptProductFeatureCommand = new DelegateCommand(AcceptProductFeature));        
        #endregion ViewModelLifecycleMethods
        #endregion Public Methods

        #region Private Properties

        private IUserPermissionRepository UserPermissionRepository { get; }

        #endregion Private Properties

        #region Can Execute Methods - For Commands not Delegates

        #endregion Can Execute Methods

        #region Overrides

        #endregion Overrides

        #region Private Methods
        /// <summary>
        /// Always goes to the connection type screen; this method does not change any features
        /// itself.
        /// </summary>
        private void AcceptProductFeature()
        {
            // Only the navigation runs inside the logger service's exception handler.
            LoggerService.HandleExceptions(async () =>
            {
                // A relative page name, unlike the absolute root paths used on the configuring
                // screens.
                await NavigateToUri("TeloConnectionType");
            });
        }         
        #endregion Private Methods
    }
}
