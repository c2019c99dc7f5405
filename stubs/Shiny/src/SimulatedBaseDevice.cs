// Stand-in for the Bluetooth base device (hardware): a simulated unit answering the app's JSON frames from its own state.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Shiny.BluetoothLE
{
    /// <summary>A Wi-Fi network the base device sees. Security "none" is open; Rssi 0..99, higher is stronger.</summary>
    public class SimulatedAccessPoint
    {
        public SimulatedAccessPoint(string ssid, string security, int rssi, string passphrase = null)
        {
            Ssid = ssid;
            Security = security;
            Rssi = rssi;
            Passphrase = passphrase;
        }

        public string Ssid { get; }
        public string Security { get; }
        public int Rssi { get; }
        public string Passphrase { get; }
    }

    /// <summary>
    /// Takes one request frame {"req","tid"[,"data"]} and returns its one reply {"req","tid","resp":{"code","data"}}.
    /// Codes: 200 done, 404 no such item or command, 500 busy.
    /// </summary>
    public class SimulatedBaseDevice
    {
        public const string AdvertisedService = "ad945229-f59f-4808-a382-10b99be092ed";
        public const string GattService = "c2921afe-f369-49fa-91cf-2760fd66e03d";
        public const string Characteristic = "c2921afe-f369-49fa-91cf-2760fd66e033";

        public string Myxid { get; set; } = "00186139E388";
        public string Name { get; set; } = "Telo Air 2";
        public int BuildNumber { get; set; } = 240685;
        /// <summary>"none", "wired" or "wifi".</summary>
        public string ServiceType { get; set; } = "wired";
        public bool InService { get; set; } = true;
        /// <summary>Stored networks, the one in use first.</summary>
        public List<string> SavedSsids { get; } = new List<string>();
        public List<SimulatedAccessPoint> AccessPoints { get; } = new List<SimulatedAccessPoint>
        {
            new SimulatedAccessPoint("Strong and Secure", "psk", 88, "secure-one"),
            new SimulatedAccessPoint("Strong and Secure 2", "psk", 78, "secure-two"),
            new SimulatedAccessPoint("middle and open", "none", 52),
            new SimulatedAccessPoint("Low and Secure", "psk", 26, "low-secure"),
            new SimulatedAccessPoint("Weakling", "none", 10),
        };
        /// <summary>False: out of range, neither found by a scan nor answering.</summary>
        public bool InRange { get; set; } = true;
        public TimeSpan ApScanTime { get; set; } = TimeSpan.FromSeconds(2);
        /// <summary>How long joining a network (and so a Wi-Fi test) takes.</summary>
        public TimeSpan JoinTime { get; set; } = TimeSpan.FromSeconds(3);
        /// <summary>How long after an inserted network a Wi-Fi test is refused as busy.</summary>
        public TimeSpan BusyTime { get; set; } = TimeSpan.Zero;
        public static readonly TimeSpan ReplyDelay = TimeSpan.FromMilliseconds(80);
        /// <summary>A reply longer than this is cut there, as a too small MTU cuts it; null: whole.</summary>
        public int? MaxReplyLength { get; set; }

        readonly Dictionary<string, string> _passwords = new Dictionary<string, string>();
        List<SimulatedAccessPoint> _scanned = new List<SimulatedAccessPoint>();
        DateTime _scanDone, _busyUntil, _joinDone;
        string _joining;
        int _testResult;

        public string Answer(string request)
        {
            lock (this)
            {
                var frame = JsonNode.Parse(request);
                var data = frame["data"];
                int req = (int)frame["req"], index = (int?)data?["index"] ?? 0, code = 200;
                var now = DateTime.UtcNow;
                var reply = new JsonObject();
                FinishJoin(now);
                switch (req)
                {
                    case 2: // get_myxid
                        reply["myxid"] = Myxid;
                        break;
                    case 4: // get_build_number
                        reply["version"] = BuildNumber;
                        break;
                    case 5: // get_status
                        reply["service_type"] = ServiceType;
                        reply["inservice"] = InService ? "1" : "0";
                        break;
                    case 6: // get_ssid_count
                        reply["count"] = SavedSsids.Count;
                        break;
                    case 7: // insert_ssid: the device starts joining it (open networks need no test)
                        var ssid = (string)data?["ssid"] ?? string.Empty;
                        SavedSsids.Remove(ssid);
                        SavedSsids.Insert(Math.Min(index, SavedSsids.Count), ssid);
                        _passwords[ssid] = (string)data?["password"] ?? string.Empty;
                        _busyUntil = now + BusyTime;
                        Join(ssid, now);
                        break;
                    case 8: // delete_ssid: dropping the network in use takes the Wi-Fi service down
                        if (index >= SavedSsids.Count) { code = 404; break; }
                        if (ServiceType == "wifi" && index == 0)
                        {
                            ServiceType = "none";
                            InService = false;
                        }
                        SavedSsids.RemoveAt(index);
                        break;
                    case 9: // get_ssid
                        if (index < SavedSsids.Count) reply["ssid"] = SavedSsids[index];
                        else code = 404;
                        break;
                    case 10: // get_ap_list_count: -1 while scanning; the app reads count N as N-1 items
                        reply["count"] = now < _scanDone ? -1 : _scanned.Count == 0 ? 0 : _scanned.Count + 1;
                        break;
                    case 11: // start_scan
                        _scanned = AccessPoints.ToList();
                        _scanDone = now + ApScanTime;
                        break;
                    case 12: // get_ap_item
                        if (index >= _scanned.Count) { code = 404; break; }
                        reply["ssid"] = _scanned[index].Ssid;
                        reply["security"] = _scanned[index].Security;
                        reply["rssi"] = _scanned[index].Rssi;
                        break;
                    case 13: // start_wifi_test
                        if (now < _busyUntil) code = 500;
                        else if (index >= SavedSsids.Count) code = 404;
                        else if (_joining == null) Join(SavedSsids[index], now);
                        break;
                    case 14: // get_wifi_test_result: -1 running, 1 joined, 0 failed
                        reply["result"] = _testResult;
                        break;
                    default:
                        code = 404;
                        break;
                }
                var answer = new JsonObject
                {
                    ["req"] = req,
                    ["tid"] = frame["tid"]?.DeepClone(),
                    ["resp"] = new JsonObject { ["code"] = code, ["data"] = reply }
                }.ToJsonString();
                return answer.Length > MaxReplyLength ? answer.Substring(0, MaxReplyLength.Value) : answer;
            }
        }

        void Join(string ssid, DateTime now)
        {
            _joining = ssid;
            _joinDone = now + JoinTime;
            _testResult = -1;
        }

        /// <summary>A join succeeds only for a network in range with the right passphrase (open ones need none).</summary>
        void FinishJoin(DateTime now)
        {
            if (_joining == null || now < _joinDone)
                return;
            var ap = AccessPoints.FirstOrDefault(a => a.Ssid == _joining);
            var joined = ap != null && (ap.Security == "none" || ap.Passphrase == _passwords[_joining]);
            if (joined)
            {
                ServiceType = "wifi";
                InService = true;
            }
            _testResult = joined ? 1 : 0;
            _joining = null;
        }
    }
}
