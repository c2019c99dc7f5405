// Stand-in for the app's backend servers: the data behind them (seeded from seed.json, changed in memory by the calls).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace BackendServer
{
    public class Credentials { public string Username { get; set; } public string Password { get; set; } public string Locale { get; set; } }
    public class LteService { public JsonNode Plan { get; set; } public string Imei { get; set; } public string Iccid { get; set; } }
    public class ZipCode { public string Zip { get; set; } public string City { get; set; } public string State { get; set; } public string Zip4 { get; set; } }
    public class TextPage { public string Title { get; set; } public string Body { get; set; } public string Html { get; set; } }

    public class Account
    {
        public string Phone { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string CustomerPk { get; set; }
        public string Locale { get; set; }
        public string DeviceCode { get; set; }
        public bool CardOnFile { get; set; }
        public JsonObject Address { get; set; }
        public LteService Lte { get; set; }
    }

    public class Device
    {
        public string Code { get; set; }
        public string Myxid { get; set; }
        public string PartnerId { get; set; }
        public string CustType { get; set; }
        public string PurchaserPk { get; set; }
        public string Service { get; set; }
        public string Name { get; set; }
        public string Tier { get; set; }
        public string HwRev { get; set; }
        public bool Activated { get; set; }
        public string OwnerPk { get; set; }
        public bool DongleRegistered { get; set; }
        public Dictionary<string, string> LteStatus { get; set; } = new();
    }

    public class Seed
    {
        public string AppSecretKey { get; set; }
        public string LmsToken { get; set; }
        public Credentials Guest { get; set; }
        public List<Account> Accounts { get; set; } = new();
        public List<Device> Devices { get; set; } = new();
        public List<ZipCode> ZipCodes { get; set; } = new();
        public Dictionary<string, Dictionary<string, List<string>>> AreaCodes { get; set; } = new();
        public List<JsonObject> Plans { get; set; } = new();
        public Dictionary<string, TextPage> Legal { get; set; } = new();
        public Dictionary<string, TextPage> Pages { get; set; } = new();
    }

    /// <summary>An issued access token; Account is null for the guest (activation flow) login.</summary>
    public class Session { public string Token; public Account Account; public string LastCorrection; }
    public class Reservation { public string Id; public string Number; public string PurchaserPk; public string AreaCode; public string City; }
    public class PushRegistration { public string Name; public string Token; public string Os; public string AppName; public bool Production; }
    public class Upload { public string ContentType; public string ApiKey; public string UserKey; public string Body; public DateTime Received; }

    /// <summary>
    /// Everything the stand-in backend knows. Every handler locks this object while it reads or changes it.
    /// </summary>
    public class BackendState
    {
        public BackendState(Seed seed)
        {
            Seed = seed;
            foreach (var a in seed.Accounts)
                if (Device(a.DeviceCode) is Device d) { d.Activated = true; d.OwnerPk = a.CustomerPk; }
        }

        public static BackendState Load(string path)
        {
            var opts = new JsonSerializerOptions { PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip };
            return new BackendState(JsonSerializer.Deserialize<Seed>(File.ReadAllText(path), opts));
        }

        public Seed Seed { get; }
        public string Secret => Seed.AppSecretKey;
        public Dictionary<string, Session> Sessions { get; } = new();
        public HashSet<string> RequestTokens { get; } = new(StringComparer.OrdinalIgnoreCase);
        public List<Reservation> Reservations { get; } = new();
        public Dictionary<string, string> VaultTokens { get; } = new();
        public List<PushRegistration> PushRegistrations { get; } = new();
        public List<JsonNode> SentPushes { get; } = new();
        public List<(string Token, Dictionary<string, string> Data)> WaitingPushes { get; } = new();
        public List<Upload> Uploads { get; } = new();
        public int LteReadings { get; set; }

        // Billing: unpaid unless a test's own call (these setters) sets it paid.
        // Only tests change these; nothing in the server sets them.
        public bool CardBillingPaid { get; set; }
        public bool LteBillingPaid { get; set; }
        // Test-only: makes the push endpoints fail as an unreachable push server would.
        public bool PushServerDown { get; set; }

        public static string Md5(string s) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(s ?? ""))).ToLowerInvariant();
        public static string NewKey(int len = 32)
        {
            const string chars = "abcdefghijklmnopqrstuvwxyz0123456789";
            return new string(Enumerable.Range(0, len).Select(_ => chars[RandomNumberGenerator.GetInt32(chars.Length)]).ToArray());
        }

        /// <summary>Digits only; an 11-digit number starting with 1 loses the country code.</summary>
        public static string Phone(string s)
        {
            var d = new string((s ?? "").Where(char.IsDigit).ToArray());
            return d.Length == 11 && d[0] == '1' ? d.Substring(1) : d;
        }

        public static string NormZip(string zip)
        {
            var z = (zip ?? "").Trim().ToUpperInvariant().Replace(" ", "");
            return z.Length == 6 && char.IsLetter(z[0]) ? z.Substring(0, 3) + " " + z.Substring(3) : z;
        }

        /// <summary>The device with exactly this code (trimmed, any case).</summary>
        public Device Device(string code)
        {
            code = (code ?? "").Trim().ToUpperInvariant();
            return Seed.Devices.FirstOrDefault(d => d.Code == code);
        }

        public Device DeviceByMyxid(string myxid) => Seed.Devices.FirstOrDefault(d => string.Equals(d.Myxid, myxid?.Replace("-", ""), StringComparison.OrdinalIgnoreCase));
        public Account AccountByPhone(string phone) => Seed.Accounts.FirstOrDefault(a => a.Phone == Phone(phone));
        public ZipCode Zip(string zip) => Seed.ZipCodes.FirstOrDefault(z => z.Zip == NormZip(zip));

        public Session Login(string username, string password)
        {
            Account account = null;
            if (!(username == Seed.Guest.Username && password == Seed.Guest.Password))
            {
                account = AccountByPhone(username);
                if (account == null || account.Password != password) return null;
            }
            var s = new Session { Token = NewKey(40), Account = account };
            Sessions[s.Token] = s;
            return s;
        }

        public Session SessionFor(string token) => token != null && Sessions.TryGetValue(token, out var s) ? s : null;

        /// <summary>Where a free number is listed: (area code, city), or null when it is not free.</summary>
        public (string area, string city)? FreeSlot(string number)
        {
            foreach (var area in Seed.AreaCodes)
                foreach (var city in area.Value)
                    if (city.Value.Contains(number)) return (area.Key, city.Key);
            return null;
        }

        /// <summary>Reserves a free number for a purchaser; one reservation per purchaser (an earlier one goes back to the free list).</summary>
        public (Reservation res, int status, string message) Reserve(string number, string purchaserPk)
        {
            number = Phone(number);
            if (string.IsNullOrWhiteSpace(purchaserPk)) return (null, 400, "A device is required to reserve a number.");
            var mine = Reservations.FirstOrDefault(r => r.PurchaserPk == purchaserPk);
            if (mine?.Number == number) return (mine, 200, null);
            var slot = FreeSlot(number);
            if (slot == null)
                return Reservations.Any(r => r.Number == number) || AccountByPhone(number) != null
                    ? (null, 409, "The number " + number + " is no longer available. Please choose another number.")
                    : (null, 404, "The number " + number + " is not offered.");
            if (mine != null) Release(mine);
            Seed.AreaCodes[slot.Value.area][slot.Value.city].Remove(number);
            var res = new Reservation { Id = "res_" + NewKey(16), Number = number, PurchaserPk = purchaserPk, AreaCode = slot.Value.area, City = slot.Value.city };
            Reservations.Add(res);
            return (res, 200, null);
        }

        void Release(Reservation r)
        {
            Reservations.Remove(r);
            Seed.AreaCodes[r.AreaCode][r.City].Add(r.Number);
        }
    }
}
