/*
 * Lists the LTE billing plans fetched from the repository and opens the details page for the plan
 * the user picks. OnNavigatedTo loads the list only while BillingPlans is null, so returning to
 * the page keeps the list already loaded. A failed, canceled or timed-out fetch leaves the list
 * null, and the next navigation tries again. The details command receives a plan id as JRaw, finds
 * the matching plan in BillingPlans and passes the plan object to LteBillingPlanDetails under
 * PARAMETER_KEY.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Newtonsoft.Json.Linq;
using Zenvaria.DataStructures.Enums;
using Zenvaria.DataStructures.Models.LteBillingPlans;
using Zenvaria.Interfaces.Extensions;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Repositories.LMS;
using Zenvaria.Interfaces.Services;
using Zenvaria.ViewModels.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace Zenvaria.ViewModels.ViewModels
{
    public class LteBillingPlansViewModel : PersistentSettingsViewModelBase
    {
        /// <summary>
        /// Stays null until a fetch succeeds; the null value also marks the list as not yet loaded.
        /// </summary>
        private List<LteBillingPlan> _billingPlans;
        private DelegateCommand<JRaw> _detailsForBillingPlanCommand;

        public LteBillingPlansViewModel(
            IDeviceService deviceService,
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            IAppModel appModel,
            ILoggerService loggerService,
            ILteBillingPlansRepository lteBillingPlansRepository,
            ISharedLibraryService sharedLibraryService)
            : base(
                  deviceService,
                  navigationService,
                  pageDialogService,
                  appModel,
                  loggerService,
                  sharedLibraryService)
        {
            LteBillingPlansRepository = lteBillingPlansRepository;
        }

        public List<LteBillingPlan> BillingPlans
        {
            get => _billingPlans;
            set
            {
                // This is a reference comparison: assigning the same list instance again raises no
                // notification.
                if (_billingPlans == value)
                {
                    return;
                }
                _billingPlans = value;
                RaisePropertyChanged(nameof(BillingPlans));
            }
        }

        /// <summary>
        /// The id arrives as JRaw and is matched with object.Equals against each plan's IdObject.
        /// </summary>
        public DelegateCommand<JRaw> DetailsForBillingPlanCommand => _detailsForBillingPlanCommand
                                                                     ?? (_detailsForBillingPlanCommand = new DelegateCommand<JRaw>(DetailsForBillingPlan));

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            AppModel.CurrentPage = DataStructures.Enums.AppPages.LteBillingPlans;
            // This guard keeps a list that was already loaded from being fetched again each time
            // the page is shown.
            if (BillingPlans == null)
            {
                //// On main thread, to prevent dirty animation on some Android devices
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var response = await LteBillingPlansRepository.GetListBillingPlansAsync();
                    // A canceled or timed-out fetch returns with no dialog and leaves BillingPlans
                    // null.
                    if (IsResponseCanceledOrTimedOut(response))
                    {
                        return;
                    }

                    if (response.IsSuccessful)
                    {
                        BillingPlans = response.PlanList;
                    }
                    else
                    {
                        // A failure without a message falls back to "Unknown error".
                        await DisplayDialog("Communication failed", response.Message ?? "Unknown error");
                    }
                });
            }
            // The base handling runs without waiting for the fetch, which is queued as work on the
            // main thread.
            base.OnNavigatedTo(parameters);
        }

        private void DetailsForBillingPlan(JRaw planId)
        {
            // First returns the earliest plan in list order whose IdObject equals the id, so
            // duplicate ids resolve to the first one.
            var plan = BillingPlans.First(x => Equals(x.IdObject, planId));

            LoggerService.HandleExceptions(async () =>
            {
                var pageParams = new NavigationParameters
                {
                    { PARAMETER_KEY, plan }
                };

                // A relative URI pushes the details page onto the stack, which is why GoBack in
                // the details view model returns here.
                await NavigateToUri("LteBillingPlanDetails", pageParams);
            });
        }

        private ILteBillingPlansRepository LteBillingPlansRepository { get; }
    }
}
