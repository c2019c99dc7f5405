/*
 * Shows one LTE billing plan that arrives through navigation parameters, and activates that plan
 * when the form is persisted. InitializeAsync stores the plan in _billingPlan and raises change
 * notifications for the display properties, which all read through that field. PersistSettings
 * takes one of two paths. If a stored navigation preference names the terms page, it forwards the
 * plan to that page. Otherwise it asks the repository to activate the plan with the ICCID and IMEI
 * held in AppModel.ActivationInfo; on success it records the adapter feature and resets the
 * navigation root, and on failure it logs the error and shows a dialog. The preference is cleared
 * afterwards, unless the activation response was canceled or timed out.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Zenvaria.DataStructures.Models.LteBillingPlans;
using Zenvaria.Interfaces.Extensions;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Repositories.LMS;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Services;
using Zenvaria.ViewModels.ViewModels.Base;
using GalriTo.DataStructures.Interfaces;
using GalriTo.DataStructures.Enum;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;
using System;

namespace Zenvaria.ViewModels.ViewModels
{
    public class LteBillingPlanDetailsViewModel : PersistentSettingsViewModelBase
    {
        /// <summary>
        /// Created on first read of BrowsePlansCommand and reused after that.
        /// </summary>
        private DelegateCommand _browsePlansCommand;
        /// <summary>
        /// Set only in InitializeAsync; it feeds every display property and the activation request.
        /// </summary>
        private LteBillingPlan _billingPlan;

        public LteBillingPlanDetailsViewModel(
            IDeviceService deviceService,
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            IAppModel appModel,
            ILteBillingPlansRepository lteBillingPlansRepository,
            ISharedLibraryService sharedLibraryService,
            ILoggerService loggerService,
            IAnalyticRepository analyticRepository,
            ICslRepository cslRepository)
            : base(
                  deviceService,
                  navigationService,
                  pageDialogService,
                  appModel,
                  loggerService,
                  sharedLibraryService)
        {
            LteBillingPlansRepository = lteBillingPlansRepository;
            AnalyticRepository = analyticRepository;
            CslRepository = cslRepository;
        }

        /// <summary>
        /// Yields null until a plan has been received, so bound labels stay empty rather than
        /// failing.
        /// </summary>
        public string PlanTitle => _billingPlan?.Title;
        public string PlanPrice => _billingPlan?.Price;
        public string PlanDescription => _billingPlan?.Description;
        public string PlanIcon => _billingPlan?.IconUrl;
        /// <summary>
        /// Returns a new empty list when the plan or its Features is null, so list bindings never
        /// receive null.
        /// </summary>
        public List<string> ListItems => _billingPlan?.Features ?? new List<string>();

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // The current page is recorded in the shared app model before the base navigation
            // handling runs.
            AppModel.CurrentPage = DataStructures.Enums.AppPages.LteBillingPlanDetails;
            base.OnNavigatedTo(parameters);
        }

        /// <inheritdoc />
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            //// This is the data from the previous page
            if(parameters.ContainsKey(PARAMETER_KEY))
            {
                // LteBillingPlansViewModel.DetailsForBillingPlan stores the selected
                // LteBillingPlan under this same key.
                _billingPlan = (LteBillingPlan)parameters[PARAMETER_KEY];
                // The display properties are computed from _billingPlan and have no setters, so
                // bindings refresh only when these notifications are raised by hand.
                RaisePropertyChanged(nameof(PlanTitle));
                RaisePropertyChanged(nameof(PlanPrice));
                RaisePropertyChanged(nameof(PlanDescription));
                RaisePropertyChanged(nameof(PlanIcon));
                RaisePropertyChanged(nameof(ListItems));
            }

            await base.InitializeAsync(parameters);
        }

        public DelegateCommand BrowsePlansCommand => _browsePlansCommand ?? (_browsePlansCommand = new DelegateCommand(BrowsePlans));

        /// <summary>
        /// The form counts as valid whenever nothing is busy; whether a plan is present is not
        /// checked here.
        /// </summary>
        protected override bool IsFormValid => !IsBusy;

        protected override void PersistSettings()
        {
            // The start event is logged before the branch, so it is recorded even when the terms
            // page is shown instead of activating.
            SharedLibraryService.LogTelosetupLteActivationStarted();

            LoggerService.HandleExceptions(async () =>
            {
                // A preference stored for TermsAndConditionsLteViewModel under DefaultOverrideName
                // decides whether the terms page comes first; only the TermsAndConditionsLte value
                // sends the plan on there.
                var navPage = GetNavigationPref<TermsAndConditionsLteViewModel>(DefaultOverrideName);
                if (navPage.HasValue && navPage == DataStructures.Enums.AppPages.TermsAndConditionsLte)
                {
                    var navParams = new NavigationParameters
                    {
                        { PARAMETER_KEY, _billingPlan }
                    };

                    await NavigateToUri("TermsAndConditionsLte", navParams);
                }
                else
                {
                    // The ICCID comes from ActivationInfo. After the manual IMEI page,
                    // LteQrCodeNotWorkingViewModel has set it to an empty string, so such requests
                    // carry the typed IMEI and an empty ICCID.
                    var response = await LteBillingPlansRepository.ActivateLteBillingPlanAsync(new ActivateLteBillingPlanRequest
                    {
                        IdObject = _billingPlan.IdObject,
                        Attributes = new ActivateLteBillingPlanAttribute
                        {
                            Iccid = AppModel.ActivationInfo.Iccid,
                            Imei = AppModel.ActivationInfo.Imei
                        }
                    });

                    // This early return skips the result log, the dialog and the preference
                    // clearing below.
                    if (IsResponseCanceledOrTimedOut(response))
                    {
                        return;
                    }

                    SharedLibraryService.LogTelosetupLteActivationResult(response.IsSuccessful);
                    if(response.IsSuccessful)
                    {
                        // The adapter feature is added to ActivationInfo only after a successful
                        // activation.
                        AppModel.ActivationInfo.AddFeature(Zenvaria.DataStructures.Enums.ProductFeaturesEnum.GtcLteAdapter);
                        AnalyticRepository.SendEvent("ZenvariaActivate4GPlan", _billingPlan.Title);

                        // navigate on MainThread, to prevent dirty animation on some Android devices
                        Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                        {
                            // The URI starts with "/", so Prism replaces the whole navigation
                            // stack and Back cannot return to the plan pages.
                            await NavigateToNewRootUri("/NavigationPage/ConnectToTeloLte");
                        });
                    }
                    else
                    {
                        AnalyticRepository.SendEvent("ZenvariaActivate4GPlan_ApiException", response.Message);
                        // Null customer key, IMEI and ICCID are written as "-". An empty ICCID
                        // prints as nothing, because ?? replaces only null.
                        CslRepository.LogDebugMessage(
                            $"ErrorMessage: \"{response.Message}\", UTC_Time: {DateTime.UtcNow}, " +
                            $"customerPk: {AppModel.ActivationInfo.CustomerPrimaryKey ?? "-"}, " +
                            $"myxID: {AppModel.ActivationInfo.GetMyxId()}, " +
                            $"IMEI: {AppModel.ActivationInfo.Imei ?? "-"}, " +
                            $"ICCID: {AppModel.ActivationInfo.Iccid ?? "-"}, " +
                            $"BillingPlan: \"{_billingPlan.Title}\"",
                            "ZenvariaActivate4GPlan_ApiException",
                            CslLogLevelEnum.Error);
                        await DisplayDialog("Activation failed", response.Message);
                    }
                }

                // The preference is cleared, so a later persist on this page activates directly
                // unless the preference is set again.
                NavigationPreferencesViewModelBase.ClearNavigationPref<TermsAndConditionsLteViewModel>(DefaultOverrideName);
            });

            base.PersistSettings();
        }

        private void BrowsePlans()
        {
            LoggerService.HandleExceptions(async () =>
            {
                // Going back lands on the plan list. That page fetches plans only while its
                // BillingPlans is null, so an already loaded list stays as it was.
                await GoBack(null);
            });
        }

        /// <summary>
        /// These repositories are assigned once in the constructor.
        /// </summary>
        private ILteBillingPlansRepository LteBillingPlansRepository { get; }
        private ICslRepository CslRepository { get; }
        private IAnalyticRepository AnalyticRepository { get; }
    }
}
