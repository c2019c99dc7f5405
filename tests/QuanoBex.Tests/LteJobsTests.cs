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
        const string AdapterCode = "IMEI:351792090000293;ICCID:89011202000235358162";
        const string Terms911 = "I am aware of and understand the limitations of dialing 911 to reach emergency services using the Zenvaria service, as described here: www.provider.example/911 and as set forth in Section 9 of the these Standard Terms and Conditions.";

        static IAppModel AppModel => ContainerLocator.Current.Resolve<IAppModel>();

        static void Type(HostSession session, params string[] lines)
        {
            foreach (var line in lines)
                session.Input(line);
        }

        /// <summary>Lets the app run until the screen shows <paramref name="text"/> (a backend answer may take a while).</summary>
        static void WaitFor(HostSession session, string text)
        {
            for (var i = 0; i < 50 && !session.Screen().Contains(text); i++)
                session.Input("wait 0.2");
            Assert.Contains(text, session.Screen());
        }

        /// <summary>Logs in as the customer whose base has a 4G adapter (the Dashboard shows the LTE buttons).</summary>
        static HostSession LogInToDashboard(out BackendServer.BackendHost backend)
        {
            var session = HostTest.StartWithBackend(out backend);
            AndroidHostBridge.SetPermission("android.permission.POST_NOTIFICATIONS", true);
            Type(session, "tap MANAGE AN EXISTING ZENVARIA DEVICE", "type ZenvariaTextEntryPhoneNumber 3035550150",
                "type ShowHidePasswordEntryPwd quano-pass-2", "tap LOG IN");
            WaitFor(session, "== Dashboard: Dashboard ==");
            return session;
        }

        [Fact]
        public void ScanningTheBaseQr_VerifiesTheIdOnceAndContinuesTheActivation()
        {
            using var session = HostTest.StartWithBackend(out var backend);
            using var _ = backend;
            Type(session, "tap ACTIVATE A NEW ZENVARIA DEVICE", "tap Start activation >>", "tap I HAVE THIS", "tap I AM NEAR TELO");
            Assert.Equal("== ScanQrCode ==", session.Page());

            Type(session, "tap NEED HELP FINDING QR CODE?");
            Assert.Equal("== ScanQrCodeHelp ==", session.Page());
            Type(session, "back", "tap QR CODE NOT WORKING?");
            Assert.Equal("== QrCodeNotWorking ==", session.Page());
            Type(session, "back", "scan 4F21-A07");
            Assert.Contains("!! Invalid activation code", session.Screen());

            Type(session, "tap OK", "scan 4f21a02");
            WaitFor(session, "== TermsAndConditions ==");
            Assert.Equal("4F21A02", AppModel.ActivationInfo.DeviceCode);
            // Each read reaches the view model once, with the code's text.
            var reads = Regex.Matches(ContainerLocator.Current.Resolve<ICslRepository>().ExtractAllLogs(), "BarType ActivationCode, data ([^\"]*)").Select(m => m.Groups[1].Value);
            Assert.Equal("4f21a02", reads.Last());
            Assert.DoesNotContain("", reads);
        }

        [Fact]
        public void Activating4GAdapter_ReadsTheCode_DeclinesUnpaid_PaidLeadsToConnecting()
        {
            using var session = LogInToDashboard(out var backend);
            using var _ = backend;
            Type(session, "tap ACTIVATE 4G ADAPTER", "tap NO, I WANT TO ENTER IMEI MYSELF", "type ZenvariaTextEntryImeiValue 35179209000029");
            Assert.Contains("[NEXT] (disabled)", session.Screen());
            Type(session, "type ZenvariaTextEntryImeiValue 351792090000293");
            Assert.DoesNotContain("[NEXT] (disabled)", session.Screen());

            Type(session, "back", "tap YES, GRANT ACCESS TO THE CAMERA", "tap Allow", "scan 351792090000293");
            Assert.Contains("!! Invalid QR code", session.Screen());
            Type(session, "tap OK", "scan " + AdapterCode);
            WaitFor(session, "== LteBillingPlans ==");
            Assert.Contains("- Telo Backup", session.Screen());
            Assert.Equal("89011202000235358162", AppModel.ActivationInfo.Iccid);

            Type(session, "tap LEARN MORE", "tap SELECT THIS PLAN", "tap I agree to the Standard Terms and Conditions above.");
            Assert.Equal("== TermsAndConditionsLte ==", session.Page());
            Assert.Contains("[I AGREE TO THE TERMS AND CONDITIONS] (disabled)", session.Screen());
            Type(session, "tap " + Terms911, "tap I AGREE TO THE TERMS AND CONDITIONS");
            WaitFor(session, "!! Activation failed Payment declined");

            backend.State.LteBillingPaid = true;
            Type(session, "tap OK", "tap I AGREE TO THE TERMS AND CONDITIONS");
            WaitFor(session, "== ConnectToTeloLte ==");
            var lte = backend.State.Seed.Accounts.Single(a => a.Phone == "3035550150").Lte;
            Assert.Equal(("351792090000293", "89011202000235358162", "Telo Backup"), (lte.Imei, lte.Iccid, lte.Plan["title"].ToString()));
        }

        [Fact]
        public void AdapterStatus_ShowsTheBackendsReading_CheckNowAddsToTheHistory_HelpOpens()
        {
            using var session = LogInToDashboard(out var backend);
            using var _ = backend;
            Type(session, "tap 4G ADAPTER STATUS");
            WaitFor(session, "Zenvaria Phone Service\nLive\n");
            var screen = session.Screen();
            foreach (var shown in new[] { "Good\n", "Zenvaria Phone Service\nLive\n", "Internet\nEthernet\n", "4G Adapter Plugged In\nYes\n", "4G Network Found\nYes\n", "IMEI\n351792090000290\n" })
                Assert.Contains(shown, screen);
            var first = Regex.Match(screen, @"-\d+db").Value;

            Type(session, "tap CHECK SIGNAL NOW", "wait 5");
            for (var i = 0; i < 20 && session.Screen().Contains("Please wait..."); i++)
                session.Input("wait 0.2");
            var second = Regex.Match(session.Screen(), @"-\d+db").Value;
            Assert.NotEqual(first, second);

            Type(session, "tap SEE HISTORICAL DATA");
            Assert.Equal("== LteHistoricalData ==", session.Page());
            Assert.Equal(new[] { second, first }, Regex.Matches(session.Screen(), @"-\d+db").Select(m => m.Value));

            Type(session, "back", "tap How to get a stronger signal?");
            Assert.Equal("== LteStatusHelp ==", session.Page());
        }

        [Fact]
        public void NewCustomerOptions_PhoneGenieAndTelo4GStartTheirActivations()
        {
            using var session = HostTest.StartWithBackend(out var backend);
            using var _ = backend;
            Type(session, "tap ACTIVATE A NEW ZENVARIA DEVICE", "tap Start activation >> #2");
            Assert.Equal("== GenieQrCodeNotWorking ==", session.Page());
            Assert.True(AppModel.ActivationInfo.HasPhoneGenieFeature());
            Type(session, "type ZenvariaTextEntryActivationCode 7c0d552", "tap NEXT");
            WaitFor(session, "== TermsAndConditions ==");

            Type(session, "back", "back", "tap Start activation >> #3");
            Assert.Equal("== GetNearbyTeloAir2 ==", session.Page());
            Assert.True(AppModel.ActivationInfo.HasLteAdapterFeature());
            Assert.False(AppModel.ActivationInfo.HasPhoneGenieFeature());
            Type(session, "tap I AM NEAR TELO", "scan 4F21A02");
            WaitFor(session, "== TermsAndConditions ==");
        }

        [Fact]
        public void AdapterAndActivationCodes_FollowTheReadingRules()
        {
            var service = new DeviceCodeService(Fakes.NewAppModel(), Fake<IResAccountRepository>.Of(), Fake<IActivatedAccountDeviceRepository>.Of());

            // The IMEI (15-16 digits) and ICCID (19-20 digits) are found in any order and wrapping.
            foreach (var qr in new[] { "ICCID 8901120200023535816 / IMEI 3517920900002931", "3517920900002931\n8901120200023535816" })
                Assert.Equal(("3517920900002931", "8901120200023535816"), (service.GetImeiFromQrCode(qr), service.GetIccidFromQrCode(qr)));
            // A code without its ICCID, or with digit groups of other lengths, is not an adapter code.
            Assert.Equal("", service.GetIccidFromQrCode("IMEI:351792090000293"));
            Assert.Equal(("", ""), (service.GetImeiFromQrCode("35179209000029 35179209000029312"), service.GetIccidFromQrCode("890112020002353581")));
            Assert.Equal(new[] { true, true, false, false, false }, new[] { "8901120200023535816", "89011202000235358162", "890112020002353581", "890112020002353581620", "8901120200023535816A" }.Select(s => s.IsValidIccid()));
            Assert.False("35179209000029".IsValidImei());
            Assert.False(((string)null).IsValidImei());

            // Activation codes: 7 letters or digits; the myxid is the vendor prefix and the first 6.
            Assert.Null(service.VerifyTeloDeviceId("4F21A02X"));
            Assert.Null(service.VerifyTeloDeviceId(null));
            Assert.Equal("0018614F21A0", service.VerifyTeloDeviceId("4f21a02").GetMyxId());
            Assert.Equal("", "4F21A0".GetMyxId());
        }

        [Fact]
        public void LteStatus_MapsTheReadingToWhatThePagesShow()
        {
            var cache = new Dictionary<CacheServiceKeys, object>();
            var parameters = new Dictionary<string, string>
            {
                ["zenvaria_service_status"] = "obsolete", ["connection_type"] = "LTE", ["lte_dongle"] = "Active", ["lte_state"] = "down",
                ["imei"] = "obsolete", ["carrier"] = "", ["signal_quality"] = "high", ["rsrp"] = "-"
            };
            var service = new LteStatusService(
                Fake<ILteManagerRepository>.Of(("GetStatusAsync", a => Task.FromResult(new LteServiceResponse { Status = 200, Parameters = parameters }))),
                Fakes.NewAppModel(), null, null,
                Fake<ICacheService>.Of(("Get", a => cache.GetValueOrDefault((CacheServiceKeys)a[0])), ("Set", a => cache[(CacheServiceKeys)a[0]] = a[1])));

            var status = service.GetStatusAsync().Result;
            Assert.Null(status.ZenvariaServiceLive);
            Assert.Equal(TeloConnectionTypeEnum.none, status.ConnectionType);  // connection types are matched case-sensitively
            Assert.Equal((true, false, "-", "-", 0), (status.LteAdapterPluggedIn, status.FoundLteNetwork, status.Imei, status.CarrierName, status.SignalQuality));
            Assert.Equal(("Adapter Disconnected", "None", "#606060"), (service.GetRsrpText(status), service.GetDescriptionByRsrp(status), service.GetColorByRsrp(status)));
            Assert.Equal(0, service.ConvertRsrpToProgressBar(service.GetRsrpValue(status)));

            // Signal bands: above -115 Fair, above -106 Good, above -86 Excellent.
            var bands = new[] { -115, -114, -106, -105, -86, -85 }.Select(r => service.GetDescriptionByRsrp(r) + " " + service.GetColorByRsrp(r));
            Assert.Equal(new[] { "Poor #FFE52626", "Fair #FFFF9B2B", "Fair #FFFF9B2B", "Good #FF3ECA2B", "Good #FF3ECA2B", "Excellent #FF0CA788" }, bands);

            // The history keeps the 20 newest readings under the key the history page reads.
            for (var rsrp = -120; rsrp < -95; rsrp++)
                service.CacheLteStatus(new LteStatusModel { Rsrp = rsrp.ToString() });
            var history = (List<CacheLteStatusHistory>)cache[CacheServiceKeys.LteHistoricalData];
            Assert.Equal(Enumerable.Range(-115, 20), history.Select(h => h.Rsrp));
        }
    }
}
