/*
 * Turns LTE status responses from the LTE manager repository into an LteStatusModel and derives
 * display text, colors, quality labels and progress-bar values from its RSRP reading. Status is
 * fetched for the activation's id, treated as registered only when the response carries
 * parameters, then parsed key by key over a default model whose fields all read "-".
 * CheckIfLteAdapterExistsAsync records a registered result as a product feature, so later calls
 * skip the network query. CacheLteStatus appends each reading's RSRP to a cached history that
 * keeps the newest twenty entries.
 */
using Zenvaria.Interfaces.Extensions;
using Zenvaria.DataStructures.Enums;
using Zenvaria.DataStructures.Models.LteService;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Repositories.LMS;
using Zenvaria.Interfaces.Services;
using Zenvaria.Utilities;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using Zenvaria.DataStructures.Models.Cache;

namespace Zenvaria.Services.Services
{

    public class LteStatusService : ILteStatusService
    {
        /// <summary>
        /// Placeholder for any field the service did not report; CheckStringValue maps null, empty
        /// and "obsolete" values to it, and the RSRP text, color and description methods test for
        /// it before parsing.
        /// </summary>
        private const string EMPTY_VALUE = "-";
        /// <summary>
        /// Offset added to an RSRP reading to get a progress-bar value; an unparseable reading
        /// becomes -130, which maps to 0.
        /// </summary>
        private const int RSRP_ZERO = 130;
        /// <summary>
        /// Progress-bar thresholds, compared with a strict greater-than: 16 to 24 is Fair, 25 to 44
        /// is Good, 45 and above is Excellent, and 15 or less is Poor.
        /// </summary>
        private const int RSRP_FAIR = 15;
        private const int RSRP_GOOD = 24;
        private const int RSRP_EXCELLENT = 44;

        private ILteManagerRepository LteManagerRepository { get; }

        private IAppModel AppModel { get; }

        private IUserDialogRepository UserDialogRepository { get; }

        private ISharedLibraryService SharedLibraryService { get; }
        private ICacheService CacheService { get; }

        public LteStatusService(
            ILteManagerRepository lteManagerRepository,
            IAppModel appModel,
            IUserDialogRepository userDialogRepository,
            ISharedLibraryService sharedLibraryService,
            ICacheService cacheService)
        {
            LteManagerRepository = lteManagerRepository;
            AppModel = appModel;
            UserDialogRepository = userDialogRepository;
            SharedLibraryService = sharedLibraryService;
            CacheService = cacheService;
        }

        public async Task<bool> CheckIfLteAdapterExistsAsync()
        {
            // A feature already on the activation answers without a network call.
            if (AppModel.ActivationInfo.HasLteAdapterFeature())
            {
                return true;
            }

            var response = await LteManagerRepository.GetStatusAsync(AppModel.ActivationInfo.GetMyxId());

            var deviceRegistered = this.IsRegisteredDevice(response);

            if (deviceRegistered)
            {
                // Adding the feature makes the early return above answer every later call.
                AppModel.ActivationInfo.AddFeature(ProductFeaturesEnum.GtcLteAdapter);
            }

            return deviceRegistered;
        }

        public void CacheLteStatus(LteStatusModel status)
        {
            // The history is read, extended and written back as a whole list under one cache key.
            var history = CacheService.Get<List<CacheLteStatusHistory>>(CacheServiceKeys.LteHistoricalData);
            if (history == null)
            {
                history = new List<CacheLteStatusHistory>();
            }

            int rsrp = this.GetRsrpValue(status);
            history.Add(new CacheLteStatusHistory() { Rsrp = rsrp, Timestamp = status.Timestamp, Created = DateTime.UtcNow });
            // Keeps at most the last 20 entries: with 21 it skips 1, and with fewer than 20 the
            // negative skip count leaves the list whole.
            CacheService.Set(CacheServiceKeys.LteHistoricalData, history.Skip(history.Count - 20).ToList());
        }

        public int GetRsrpValue(LteStatusModel status)
        {
            int result;

            // Both "-" and any other non-numeric text parse as -130, which gives progress 0 and
            // the Poor band.
            if (!int.TryParse(status.Rsrp, out result))
            {
                result = -RSRP_ZERO;
            }

            return result;
        }

        public string GetRsrpText(LteStatusModel status)
        {
            if (status.Rsrp == EMPTY_VALUE)
            {
                return "Adapter Disconnected";
            }

            // A reading of "-95" becomes "-95db".
            return $"{status.Rsrp}db";
        }

        public string GetRsrpTextColor(LteStatusModel status)
        {
            if (status.Rsrp == EMPTY_VALUE)
            {
                return "#F05F54";
            }

            return "#111111";
        }

        public int ConvertRsrpToProgressBar(int rsrp)
        {
            // For example, -100 gives 30, and -130 gives 0.
            return rsrp + RSRP_ZERO;
        }

        public string GetColorByRsrp(int rsrp)
        {
            // Each later check overwrites the earlier one, so the highest threshold passed wins.
            // For example, -100 gives 30, which passes 15 and 24 but not 44, so the Good color is
            // returned.
            var progressBarValue = ConvertRsrpToProgressBar(rsrp);
            string result = "#FFE52626";
            if (progressBarValue > RSRP_FAIR)
            {
                result = "#FFFF9B2B";
            }
            if (progressBarValue > RSRP_GOOD)
            {
                result = "#FF3ECA2B";
            }
            if (progressBarValue > RSRP_EXCELLENT)
            {
                result = "#FF0CA788";
            }

            return result;
        }

        public string GetColorByRsrp(LteStatusModel status)
        {
            // "-" gets its own color here; without this check it would parse to -130 and show the
            // Poor color.
            if (status.Rsrp == EMPTY_VALUE)
            {
                return "#606060";
            }

            return GetColorByRsrp(GetRsrpValue(status));
        }

        public string GetDescriptionByRsrp(int rsrp)
        {
            // Uses the same bands as GetColorByRsrp, so the label and the color always agree. For
            // example, -106 gives 24, which is not above 24, so the label is "Fair", while -105
            // gives 25 and "Good".
            var progressBarValue = ConvertRsrpToProgressBar(rsrp);
            string result = "Poor";
            if (progressBarValue > RSRP_FAIR)
            {
                result = "Fair";
            }
            if (progressBarValue > RSRP_GOOD)
            {
                result = "Good";
            }
            if (progressBarValue > RSRP_EXCELLENT)
            {
                result = "Excellent";
            }

            return result;
        }

        public LteStatusModel GetDefaultStatus()
        {
            // Fields not named here keep their type defaults until ParseLteStatusResponse sets
            // them.
            return new LteStatusModel()
            {
                Imei = EMPTY_VALUE,
                Iccid = EMPTY_VALUE,
                Sinr = EMPTY_VALUE,
                Rssi = EMPTY_VALUE,
                Rsrq = EMPTY_VALUE,
                Rsrp = EMPTY_VALUE,
                Band = EMPTY_VALUE,
                Bandwidth = EMPTY_VALUE,
                CarrierName = EMPTY_VALUE,
                TeloFirmwareVersion = EMPTY_VALUE,
                LteManagerVersion = EMPTY_VALUE,
                AdapterSoftwareVersion = EMPTY_VALUE,
                AdapterFirmwareVersion = EMPTY_VALUE
            };
        }

        public string GetDescriptionByRsrp(LteStatusModel status)
        {
            // A missing reading reads "None" rather than falling into the Poor band.
            if (status.Rsrp == EMPTY_VALUE)
            {
                return "None";
            }

            return GetDescriptionByRsrp(GetRsrpValue(status));
        }

        public async Task<LteStatusModel> GetStatusAsync()
        {
            var response = await LteManagerRepository.GetStatusAsync(AppModel.ActivationInfo.GetMyxId());
            // This also returns false for a null response, so the method returns null whenever
            // there are no parameters.
            bool deviceRegistered = this.IsRegisteredDevice(response);

            if (response == null || !deviceRegistered)
            {
                return null;
            }

            return ParseLteStatusResponse(response);
        }

        public async Task<LteStatusModel> CheckLteAdapterStatusAsync()
        {
            // The same source goes to the progress dialog and to the repository call, so
            // cancelling it stops whichever step is running.
            var cancelSource = new CancellationTokenSource();

            // The using block disposes the progress dialog on every return path, including the
            // early null returns.
            using (UserDialogRepository.Progress(cancelSource, "Please wait..."))
            {
                try
                {
                    // A fixed five-second wait runs before the status query. Cancelling during the
                    // wait ends the method with null.
                    await Task.Delay(TimeSpan.FromSeconds(5), cancelSource.Token);
                }
                catch (TaskCanceledException)
                {
                    return null;
                }

                var response = await LteManagerRepository.GetStatusAsync(AppModel.ActivationInfo.GetMyxId(), cancelSource);
                bool deviceRegistered = this.IsRegisteredDevice(response);

                // Cancellation is checked again after the query, so a reply that arrives after
                // cancelling is dropped even if it is valid.
                if (cancelSource.IsCancellationRequested || !deviceRegistered)
                {
                    return null;
                }

                return ParseLteStatusResponse(response);
            }
        }

        /// <summary>
        /// Registration means only that the response has at least one parameter. No single key such
        /// as Device_Registered is consulted.
        /// </summary>
        private bool IsRegisteredDevice(LteServiceResponse response)
        {
            if (response != null)
            {
                if (response.Parameters?.Any() == true)
                {
                    return true;
                }
            }

            return false;
        }

        private LteStatusModel ParseLteStatusResponse(LteServiceResponse response)
        {
            // Starting from the default model keeps every field whose key is absent at "-".
            var status = GetDefaultStatus();
            // The response's Unix timestamp becomes a UTC DateTime. CacheLteStatus stores this
            // value next to its own Created time.
            status.Timestamp = ZenvariaDateTimeUtility.ConvertUnixTimeTo(response.TimeStamp, DateTimeKind.Utc);

            foreach (var item in response.Parameters)
            {
                int signalQuality;

                // Keys match exactly and case-sensitively. Unknown keys fall to the default branch
                // and are ignored.
                switch (item.Key)
                {
                    case "zenvaria_service_status":
                        // This gives three states: null for "obsolete", true for "live" in any
                        // case, and false for any other value.
                        if (item.Value.Equals("obsolete", StringComparison.OrdinalIgnoreCase))
                        {
                            status.ZenvariaServiceLive = null;
                        }
                        else
                        {
                            status.ZenvariaServiceLive = item.Value.Equals("live", StringComparison.OrdinalIgnoreCase);
                        }
                        break;
                    case "connection_type":
                        // Unlike the other comparisons, these values match case-sensitively, so
                        // "LTE" or any unlisted value yields none.
                        switch(item.Value)
                        {
                            case "ethernet":
                                status.ConnectionType = TeloConnectionTypeEnum.ethernet;
                                break;
                            case "lte":
                                status.ConnectionType = TeloConnectionTypeEnum.lte;
                                break;
                            case "wifi":
                                status.ConnectionType = TeloConnectionTypeEnum.wifi;
                                break;
                            case "none":
                            case "obsolete":
                            default:
                                status.ConnectionType = TeloConnectionTypeEnum.none;
                                break;
                        }
                        break;
                    case "lte_dongle":
                        status.LteAdapterPluggedIn = item.Value.Equals("active", StringComparison.OrdinalIgnoreCase);
                        break;
                    case "lte_state":
                        status.FoundLteNetwork = item.Value.Equals("up", StringComparison.OrdinalIgnoreCase);
                        break;
                    case "imei":
                        status.Imei = CheckStringValue(item.Value);
                        break;
                    case "iccid":
                        status.Iccid = CheckStringValue(item.Value);
                        break;
                    case "sinr":
                        status.Sinr = CheckStringValue(item.Value);
                        break;
                    case "rssi":
                        status.Rssi = CheckStringValue(item.Value);
                        break;
                    case "rsrq":
                        status.Rsrq = CheckStringValue(item.Value);
                        break;
                    case "rsrp":
                        status.Rsrp = CheckStringValue(item.Value);
                        break;
                    case "band":
                        status.Band = CheckStringValue(item.Value);
                        break;
                    case "bandwidth":
                        status.Bandwidth = CheckStringValue(item.Value);
                        break;
                    case "signal_quality":
                        // Non-numeric quality text is stored as 0 rather than being left unset.
                        if (int.TryParse(item.Value, out signalQuality))
                        {
                            status.SignalQuality = signalQuality;
                        }
                        else
                        {
                            status.SignalQuality = 0;
                        }
                        break;
                    case "carrier":
                        status.CarrierName = CheckStringValue(item.Value);
                        break;
                    case "telo_build_number":
                        status.TeloFirmwareVersion = CheckStringValue(item.Value);
                        break;
                    case "lte_manager_version":
                        status.LteManagerVersion = CheckStringValue(item.Value);
                        break;
                    case "sw_version":
                        status.AdapterSoftwareVersion = CheckStringValue(item.Value);
                        break;
                    case "fw_version":
                        status.AdapterFirmwareVersion = CheckStringValue(item.Value);
                        break;
                    default:
                        // Device_Registered is ignored
                        break;
                }
            }

            return status;
        }

        private string CheckStringValue(string value)
        {
            // Null, empty and "obsolete" (in any case) all collapse to the same "-" placeholder
            // that the display methods test for.
            if (string.IsNullOrEmpty(value) || value.Equals("obsolete", StringComparison.OrdinalIgnoreCase))
            {
                return EMPTY_VALUE;
            }

            return value;
        }
    }
}
