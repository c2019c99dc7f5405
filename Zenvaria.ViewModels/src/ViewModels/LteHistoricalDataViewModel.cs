/*
 * Builds the history screen by reading the cached list of raw readings on each visit and turning
 * every record into a display row. Each row's text, bar level, bar color and label all come from
 * the LTE status service, given that record's RSRP value. The rows are published through
 * HistoryRecords, which the page binds to. The view model holds no other state, and nothing here
 * writes to the cache.
 */
using System.Collections.Generic;
using System.Linq;
using Zenvaria.DataStructures.Enums;
using Zenvaria.DataStructures.Models.Cache;
using Zenvaria.DataStructures.Models.LteStatus;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Services;
using Zenvaria.ViewModels.ViewModels.Base;
using Prism.Services;
using Prism.Navigation;

namespace Zenvaria.ViewModels.ViewModels
{
    /// <summary>
    /// Shows cached past signal readings, newest first. The screen makes no network call.
    /// </summary>
    public class LteHistoricalDataViewModel : PersistentSettingsViewModelBase
    {
        /// <summary>
        /// Stays null until the first visit that finds cached data.
        /// </summary>
        private List<LteStatusHistory> _historyRecords;

        public LteHistoricalDataViewModel(
            IDeviceService deviceService,
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            IAppModel appModel,
            ILoggerService loggerService,
            ISharedLibraryService sharedLibraryService,
            ICacheService cacheService,
            ILteStatusService lteStatusService)
            : base(
                deviceService,
                navigationService,
                pageDialogService,
                appModel,
                loggerService,
                sharedLibraryService)
        {
            CacheService = cacheService;
            LteStatusService = lteStatusService;
        }

        public List<LteStatusHistory> HistoryRecords
        {
            get => _historyRecords;
            set
            {
                // The comparison is by reference. OnNavigatedTo builds a new list with ToList on
                // each visit, so every reload passes this check and notifies, even when the
                // readings are unchanged.
                if (_historyRecords == value)
                {
                    return;
                }
                _historyRecords = value;
                RaisePropertyChanged(nameof(HistoryRecords));
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            AppModel.CurrentPage = AppPages.LteHistoricalData;
            // The cache is read again on every visit, so readings cached since the last visit show
            // up when the user returns.
            var cacheData = CacheService.Get<List<CacheLteStatusHistory>>(CacheServiceKeys.LteHistoricalData);
            // With no cached history the list stays null rather than empty.
            if (cacheData != null)
            {
                var items = new List<LteStatusHistory>();
                foreach (var record in cacheData)
                {
                    // The Rsrp text is the raw value with "db" appended. The timestamp is
                    // converted to local time before the sort.
                    items.Add(new LteStatusHistory
                    {
                        Rsrp = $"{record.Rsrp}db",
                        ProgressValue = LteStatusService.ConvertRsrpToProgressBar(record.Rsrp),
                        Timestamp = record.Created.ToLocalTime(),
                        BarColor = LteStatusService.GetColorByRsrp(record.Rsrp),
                        Title = LteStatusService.GetDescriptionByRsrp(record.Rsrp),
                    });
                }

                // Sorted after conversion so the newest reading appears first.
                HistoryRecords = items
                    .OrderByDescending(x => x.Timestamp)
                    .ToList();
            }

            base.OnNavigatedTo(parameters);
        }

        private ICacheService CacheService { get; }
        private ILteStatusService LteStatusService { get; }
    }
}
