/*
 * These tests drive the app through a host session of typed taps, scans and waits against a local
 * backend. They cover the base device's activation-code scan, the 4G adapter's activation and
 * billing, the adapter status page and the new-customer options. Other tests build
 * DeviceCodeService and LteStatusService directly over fakes to pin down code parsing, validation,
 * status mapping, signal bands and the history cache. The UI tests share the static
 * AndroidHostBridge through one xUnit collection, so they never run in parallel with each other.
 * App state is read back through ContainerLocator, so those reads only work once a session has
 * started.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.App;
using AndroidHost;
using GalriTo.DataStructures.Interfaces;
using Prism.Ioc;
using Xunit;
using Zenvaria.DataStructures.Enums;
using Zenvaria.DataStructures.Models.Cache;
using Zenvaria.DataStructures.Models.LteService;
using Zenvaria.DataStructures.Models.ResAccount;
using Zenvaria.Interfaces.Extensions;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Repositories.DeviceInfo;
using Zenvaria.Interfaces.Repositories.LMS;
using Zenvaria.Interfaces.Services;
using Zenvaria.Services.Services;

namespace QuanoBex.Tests
{
    /// <summary>Issue 9: the base device's QR scan, the 4G adapter's activation and status, the new-customer product choices.</summary>
    [Collection("AndroidHostBridge")]
    public class LteJobsTests
    {
        /// <summary>
        /// The adapter QR text carries both an IMEI and an ICCID. The activation test scans it,
        /// then checks the ICCID stored on the app model and the pair the backend recorded.
        /// </summary>
        const string AdapterCode = "IMEI:351792090000293;ICCID:89011202000235358162";
        /// <summary>
        /// This is the full label of the 911 checkbox, because the host ticks a box by its text.
        /// The agree button stays disabled until this box and the standard-terms box are both
        /// ticked.
        /// </summary>
        const string Terms911 = "I am aware of and understand the limitations of dialing 911 to reach emergency services using the Zenvaria service, as described here: www.provider.example/911 and as set forth in Section 9 of the these Standard Terms and Conditions.";

        /// <summary>
        /// Resolved on every read, so it returns the model of whichever container the running
        /// session set up, not one captured earlier.
        /// </summary>
        static IAppModel AppModel => ContainerLocator.Current.Resolve<IAppModel>();

        [Fact]
        public void ScanningTheBaseQr_VerifiesTheIdOnceAndContinuesTheActivation()
        {
            using var session = HostTest.StartWithBackend(out var backend);
            // Using declarations dispose in reverse order, so the backend is shut down before the
            // session at the end of the test.
            using var _ = backend;
            // Walks from StartHere through the activation choices to the QR scan page.
            session.Type("tap ACTIVATE A NEW ZENVARIA DEVICE", "tap Start activation >>", "tap I HAVE THIS", "tap I AM NEAR TELO");
            Assert.Equal("== ScanQrCode ==", session.Page());

            session.Type("tap NEED HELP FINDING QR CODE?");
            Assert.Equal("== ScanQrCodeHelp ==", session.Page());
            session.Type("back", "tap QR CODE NOT WORKING?");
            Assert.Equal("== QrCodeNotWorking ==", session.Page());
            // The dash breaks the seven-letters-or-digits rule, so the scan is refused.
            session.Type("back", "scan 4F21-A07");
            Assert.Contains("!! Invalid activation code", session.Screen());

            session.Type("tap OK", "scan 4f21a02");
            // This waits rather than reading the page at once, because the code is verified with
            // the backend before the terms page opens.
            session.WaitFor("== TermsAndConditions ==");
            Assert.Equal("4F21A02", AppModel.ActivationInfo.DeviceCode);
            // Each read reaches the view model once, with the code's text.
            string logged;  // the records sent to the backend so far and those still kept
            // Uploaded bodies are joined ahead of the records the log repository still holds, so
            // the whole log is searched whether or not an upload has happened yet.
            lock (backend.State) logged = string.Concat(backend.State.Uploads.Select(u => u.Body)) + ContainerLocator.Current.Resolve<ICslRepository>().ExtractAllLogs();
            // The capture stops at the next quote, so it takes just the data text of each logged
            // read.
            var reads = Regex.Matches(logged, "BarType ActivationCode, data ([^\"]*)").Select(m => m.Groups[1].Value);
            // The logged text is the code as scanned, in lower case, not the upper-cased stored
            // form.
            Assert.Equal("4f21a02", reads.Last());
            Assert.DoesNotContain("", reads);
        }

        [Fact]
        public void Activating4GAdapter_ReadsTheCode_DeclinesUnpaid_PaidLeadsToConnecting()
        {
            // This seeded account's base has a 4G adapter, which the adapter pages need.
            using var session = HostTest.StartLoggedIn(out var backend, "3035550150", "quano-pass-2");  // the base with a 4G adapter
            using var _ = backend;
            session.WaitFor("== Dashboard: Dashboard ==");
            // Fourteen digits are one short of a valid IMEI, so NEXT stays disabled until the
            // fifteenth digit is typed.
            session.Type("tap ACTIVATE 4G ADAPTER", "tap NO, I WANT TO ENTER IMEI MYSELF", "type ZenvariaTextEntryImeiValue 35179209000029");
            Assert.Contains("[NEXT] (disabled)", session.Screen());
            session.Type("type ZenvariaTextEntryImeiValue 351792090000293");
            Assert.DoesNotContain("[NEXT] (disabled)", session.Screen());

            // An IMEI on its own is not an adapter code, because the ICCID is required too (see
            // the rules test below).
            session.Type("back", "tap YES, GRANT ACCESS TO THE CAMERA", "tap Allow", "scan 351792090000293");
            Assert.Contains("!! Invalid QR code", session.Screen());
            session.Type("tap OK", "scan " + AdapterCode);
            session.WaitFor("== LteBillingPlans ==");
            Assert.Contains("- Telo Backup", session.Screen());
            Assert.Equal("89011202000235358162", AppModel.ActivationInfo.Iccid);

            session.Type("tap LEARN MORE", "tap SELECT THIS PLAN");
            session.WaitFor("== TermsAndConditionsLte ==");  // the app navigates from a background task
            session.Type("tap I agree to the Standard Terms and Conditions above.");
            // With only the standard terms ticked, the button is still disabled.
            Assert.Contains("[I AGREE TO THE TERMS AND CONDITIONS] (disabled)", session.Screen());
            session.Type("tap " + Terms911, "tap I AGREE TO THE TERMS AND CONDITIONS");
            // The backend declines billing until LteBillingPaid is set, and the app shows that as
            // a failed activation.
            session.WaitFor("!! Activation failed Payment declined");

            backend.State.LteBillingPaid = true;
            session.Type("tap OK", "tap I AGREE TO THE TERMS AND CONDITIONS");
            session.WaitFor("== ConnectToTeloLte ==");
            // After a paid activation, the backend's seeded account holds the IMEI, the ICCID and
            // the chosen plan's title.
            var lte = backend.State.Seed.Accounts.Single(a => a.Phone == "3035550150").Lte;
            Assert.Equal(("351792090000293", "89011202000235358162", "Telo Backup"), (lte.Imei, lte.Iccid, lte.Plan["title"].ToString()));
        }

        [Fact]
        public void AdapterStatus_ShowsTheBackendsReading_CheckNowAddsToTheHistory_HelpOpens()
        {
            using var session = HostTest.StartLoggedIn(out var backend, "3035550150", "quano-pass-2");  // the base with a 4G adapter
            using var _ = backend;
            session.WaitFor("== Dashboard: Dashboard ==");
            // The backend's reading for this base gets a build suffix. The page should show the
            // full text only while details are shown, and just the version otherwise.
            lock (backend.State) backend.State.Seed.Devices.Single(d => d.Code == "5D6E7F0").LteStatus["sw_version"] = "2.4.1 Build on: 2024-03-05";
            session.Type("tap 4G ADAPTER STATUS");
            session.WaitFor("Zenvaria Phone Service\nLive\n");
            Assert.Contains("Adapter Software\n2.4.1 Build on: 2024-03-05\n", session.Type("tap Show additional details"));  // the full text with the details
            Assert.Contains("Adapter Software\n2.4.1\n", session.Type("tap Hide additional details"));
            var screen = session.Screen();
            foreach (var shown in new[] { "Good\n", "Zenvaria Phone Service\nLive\n", "Internet\nEthernet\n", "4G Adapter Plugged In\nYes\n", "4G Network Found\nYes\n", "IMEI\n351792090000290\n" })
                Assert.Contains(shown, screen);
            // The first signal reading, for example "-100db", is compared after CHECK SIGNAL NOW
            // and then in the history.
            var first = Regex.Match(screen, @"-\d+db").Value;

            session.Type("tap CHECK SIGNAL NOW", "wait 5");
            // After the 5-second wait, this polls up to 20 times 0.2 s, about 4 seconds more,
            // while the check is still running.
            for (var i = 0; i < 20 && session.Screen().Contains("Please wait..."); i++)
                session.Input("wait 0.2");
            var second = Regex.Match(session.Screen(), @"-\d+db").Value;
            // The test relies on the backend's next reading differing, so an unchanged value means
            // the check never reached it.
            Assert.NotEqual(first, second);

            session.Type("tap SEE HISTORICAL DATA");
            Assert.Equal("== LteHistoricalData ==", session.Page());
            // The history lists the newest reading first.
            Assert.Equal(new[] { second, first }, Regex.Matches(session.Screen(), @"-\d+db").Select(m => m.Value));

            session.Type("back", "tap How to get a stronger signal?");
            Assert.Equal("== LteStatusHelp ==", session.Page());
        }

        [Fact]
        public void NewCustomerOptions_PhoneGenieAndTelo4GStartTheirActivations()
        {
            using var session = HostTest.StartWithBackend(out var backend);
            using var _ = backend;
            // The second option opens the Genie QR-not-working page and marks the activation as a
            // Phone Genie one.
            session.Type("tap ACTIVATE A NEW ZENVARIA DEVICE", "tap Start activation >> #2");
            Assert.Equal("== GenieQrCodeNotWorking ==", session.Page());
            Assert.True(AppModel.ActivationInfo.HasPhoneGenieFeature());
            // The code is typed in by hand here, in lower case, instead of being scanned.
            session.Type("type ZenvariaTextEntryActivationCode 7c0d552", "tap NEXT");
            session.WaitFor("== TermsAndConditions ==");

            // Two backs return to the options. The third option sets the LTE adapter feature and
            // clears the Phone Genie one.
            session.Type("back", "back", "tap Start activation >> #3");
            Assert.Equal("== GetNearbyTeloAir2 ==", session.Page());
            Assert.True(AppModel.ActivationInfo.HasLteAdapterFeature());
            Assert.False(AppModel.ActivationInfo.HasPhoneGenieFeature());
            session.Type("tap I AM NEAR TELO", "scan 4F21A02");
            session.WaitFor("== TermsAndConditions ==");
        }

        [Fact]
        public async Task AdapterAndActivationCodes_FollowTheReadingRules()
        {
            var appModel = Fakes.NewAppModel();
            // The account repository answers with the base's MAC address, which
            // GetActivationCodeAsync uses when no code is stored.
            var service = new DeviceCodeService(appModel,
                Fake<IResAccountRepository>.Of(("GetServicesAsync", a => Task.FromResult(new ResAccountResponse
                {
                    Status = 200, Services = new ResAccountServices { System = new ResAccountSystem { MacAddress = "0018-6139-E388" } }
                }))),
                Fake<IActivatedAccountDeviceRepository>.Of());

            // The IMEI (15-16 digits) and ICCID (19-20 digits) are found in any order and wrapping.
            foreach (var qr in new[] { "ICCID 8901120200023535816 / IMEI 3517920900002931", "3517920900002931\n8901120200023535816", "IMEI:3517920900002931;ICCID:8901120200023535816" })
                Assert.Equal(("3517920900002931", "8901120200023535816"), (service.GetImeiFromQrCode(qr), service.GetIccidFromQrCode(qr)));
            // A code without its ICCID, or with digit groups of other lengths, is not an adapter code.
            Assert.Equal("", service.GetIccidFromQrCode("IMEI:351792090000293"));
            // Lengths of 14 and 17 digits are neither a valid IMEI, and 18 digits are not a valid
            // ICCID.
            Assert.Equal(("", ""), (service.GetImeiFromQrCode("35179209000029 35179209000029312"), service.GetIccidFromQrCode("890112020002353581")));
            // Only 19 or 20 digits pass; 18, 21, or any letter fail.
            Assert.Equal(new[] { true, true, false, false, false }, new[] { "8901120200023535816", "89011202000235358162", "890112020002353581", "890112020002353581620", "8901120200023535816A" }.Select(s => s.IsValidIccid()));
            // Only the 16-digit IMEI passes. A null string gives false rather than throwing.
            Assert.Equal(new[] { true, false, false, false }, new[] { "3517920900002900", "35179209000029", "35179209000029A", null }.Select(s => s.IsValidImei()));

            // Activation codes: 7 letters or digits, trimmed and upper-cased; the myxid is the vendor prefix and the first 6.
            Assert.Equal("39E3885", service.VerifyTeloDeviceId(" 39e3885 "));
            // Eight characters, a dash or a null each give null.
            foreach (var bad in new[] { "4F21A02X", "39E38-2", null })
                Assert.Null(service.VerifyTeloDeviceId(bad));
            // Worked example: "4f21a02" becomes "4F21A02", and its first six, "4F21A0", follow the
            // prefix "001861" to give "0018614F21A0".
            Assert.Equal("0018614F21A0", service.VerifyTeloDeviceId("4f21a02").GetMyxId());
            // A six-character string is not a full code and gives an empty myxid.
            Assert.Equal("", "4F21A0".GetMyxId());

            // Logged in with no stored code, the base's code is made from its MAC address; a stored code is used as it is.
            Assert.Equal("39E3885", await service.GetActivationCodeAsync());
            appModel.ActivationInfo.DeviceCode = "ABC1234";
            Assert.Equal("ABC1234", await service.GetActivationCodeAsync());
            // With the activated-device fake configured to answer nothing, the feature check gives
            // null rather than false.
            Assert.Null(await service.HasTeloAir2ProductFeatureAsync("ABC1234"));
        }

        [Fact]
        public async Task LteStatus_MapsTheReadingToWhatThePagesShow()
        {
            // The cache fake reads and writes this dictionary, so the test can inspect what the
            // service stored.
            var cache = new Dictionary<CacheServiceKeys, object>();
            var appModel = Fakes.NewAppModel();
            appModel.ActivationInfo.DeviceCode = "39E3885";
            string askedMyxId = null;
            // Every response shares this dictionary, so changing it alters the next reading
            // without rebuilding the fake.
            var parameters = new Dictionary<string, string>();
            var service = new LteStatusService(
                Fake<ILteManagerRepository>.Of(("GetStatusAsync", a =>
                {
                    askedMyxId = (string)a[0];
                    return Task.FromResult(new LteServiceResponse { Status = 200, Parameters = parameters, TimeStamp = 1548296160264 });
                })),
                appModel, null, null,
                Fake<ICacheService>.Of(("Get", a => cache.GetValueOrDefault((CacheServiceKeys)a[0])), ("Set", a => cache[(CacheServiceKeys)a[0]] = a[1])));

            // An empty answer is no status and no adapter; the base is asked for by its myxid.
            Assert.Null(await service.GetStatusAsync());
            Assert.False(await service.CheckIfLteAdapterExistsAsync());
            // This is the myxid of the stored code 39E3885, built by the prefix rule shown above.
            Assert.Equal("00186139E388", askedMyxId);

            foreach (var (key, value) in new Dictionary<string, string>
            {
                ["zenvaria_service_status"] = "obsolete", ["connection_type"] = "LTE", ["lte_dongle"] = "Active", ["lte_state"] = "down",
                ["imei"] = "obsolete", ["carrier"] = "", ["signal_quality"] = "high", ["rsrp"] = "-"
            })
                parameters[key] = value;
            var status = await service.GetStatusAsync();
            // A service status other than live, here "obsolete", leaves liveness unknown (null).
            Assert.Null(status.ZenvariaServiceLive);
            Assert.Equal(TeloConnectionTypeEnum.none, status.ConnectionType);  // connection types are matched case-sensitively
            // An active dongle counts as plugged in, but a down LTE state means no network was
            // found. An "obsolete" IMEI and an empty carrier both show "-", and a non-numeric
            // quality gives 0.
            Assert.Equal((true, false, "-", "-", 0), (status.LteAdapterPluggedIn, status.FoundLteNetwork, status.Imei, status.CarrierName, status.SignalQuality));
            // With rsrp "-", the reading is treated as a disconnected adapter and shown in grey.
            Assert.Equal(("Adapter Disconnected", "None", "#606060"), (service.GetRsrpText(status), service.GetDescriptionByRsrp(status), service.GetColorByRsrp(status)));
            Assert.Equal(0, service.ConvertRsrpToProgressBar(service.GetRsrpValue(status)));

            // A live LTE reading marks the base as having the adapter.
            (parameters["connection_type"], parameters["zenvaria_service_status"], parameters["rsrp"]) = ("lte", "live", "-100");
            status = await service.GetStatusAsync();
            Assert.Equal((TeloConnectionTypeEnum.lte, true, -100), (status.ConnectionType, status.ZenvariaServiceLive, service.GetRsrpValue(status)));
            Assert.Equal(new DateTime(2019, 1, 24, 2, 16, 0, 264, DateTimeKind.Utc), status.Timestamp);
            Assert.True(await service.CheckIfLteAdapterExistsAsync());
            // Finding an adapter also records the LTE adapter feature on the activation info.
            Assert.True(appModel.ActivationInfo.HasLteAdapterFeature());

            // Signal bands: above -115 Fair, above -106 Good, above -86 Excellent.
            var bands = new[] { -115, -114, -106, -105, -86, -85 }.Select(r => service.GetDescriptionByRsrp(r) + " " + service.GetColorByRsrp(r));
            Assert.Equal(new[] { "Poor #FFE52626", "Fair #FFFF9B2B", "Fair #FFFF9B2B", "Good #FF3ECA2B", "Good #FF3ECA2B", "Excellent #FF0CA788" }, bands);

            // The history keeps the 20 newest readings under the key the history page reads.
            for (var rsrp = -120; rsrp < -95; rsrp++)
                service.CacheLteStatus(new LteStatusModel { Rsrp = rsrp.ToString() });
            var history = (List<CacheLteStatusHistory>)cache[CacheServiceKeys.LteHistoricalData];
            // Only the 20 newest are kept, -115 through -96, stored oldest first.
            Assert.Equal(Enumerable.Range(-115, 20), history.Select(h => h.Rsrp));
        }
    }
}
