// Stand-in for the app's backend servers: every endpoint the app's repositories call, computed from BackendState.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using static BackendServer.Program;

namespace BackendServer
{
    /// <summary>
    /// Answers the app's HTTP calls from one shared BackendState, which every handler reads and
    /// changes under a lock on that state. Most routes go through Authed, which looks up the
    /// session named by the access_token query value and gives 401 for an unknown token or 403
    /// where a customer login is needed. Login needs a request token from /ooauth/request_token
    /// before /sessions gives an access token. Activation needs a number reserved for the device
    /// before /account/myooma uses up that reservation and marks the device activated. Card and LTE
    /// billing succeed only once their paid flags are set, and each queued push is handed out once
    /// by /push/messages.
    /// </summary>
    public static class ApiEndpoints
    {
        static bool Eq(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        static string Base(HttpContext ctx) => ctx.Request.Scheme + "://" + ctx.Request.Host;

        /// <summary>Runs <paramref name="f"/> for a valid access token (query access_token); 401 only for a missing, unknown or revoked token.</summary>
        static IResult Authed(HttpContext ctx, BackendState s, bool userOnly, Func<Session, Dictionary<string, string>, IResult> f)
        {
            var q = Query(ctx);
            lock (s)
            {
                var session = s.SessionFor(q.GetValueOrDefault("access_token"));
                if (session == null) return J(new { status = 401, message = "Unknown or revoked access token." }, 401);
                if (userOnly && session.Account == null) return J(new { status = 403, message = "This needs a customer login." }, 403);
                return f(session, q);
            }
        }

        public static void Map(WebApplication app, BackendState s)
        {
            MapAuth(app, s);
            MapActivation(app, s);
            MapServices(app, s);
            MapTestControl(app, s);
            app.MapFallback((HttpContext ctx) => J(new { status = 404, message = "No such endpoint: " + ctx.Request.Method + " " + ctx.Request.Path }, 404));
        }

        static void MapAuth(WebApplication app, BackendState s)
        {
            // Request token: signature = MD5(time + hard_id + secret); token = MD5(hard_id + secret), secret = MD5(token + time), in the hex case the app uses.
            app.MapGet("/ooauth/request_token", (HttpContext ctx) =>
            {
                var q = Query(ctx);
                string time = q.GetValueOrDefault("time"), hardId = q.GetValueOrDefault("hard_id"), sig = q.GetValueOrDefault("signature");
                if (string.IsNullOrEmpty(time) || string.IsNullOrEmpty(hardId) || string.IsNullOrEmpty(sig))
                    return J(new { status = 400, message = "time, hard_id and signature are required." }, 400);
                if (!Eq(sig, BackendState.Md5(time + hardId + s.Secret))) return J(new { status = 400, message = "Invalid signature." }, 400);
                bool upper = sig.Any(char.IsUpper);
                string Case(string h) => upper ? h.ToUpperInvariant() : h;
                var token = Case(BackendState.Md5(hardId + s.Secret));
                lock (s) s.RequestTokens.Add(token);
                return J(new { status = 200, success = true, request_token = token, request_secret = Case(BackendState.Md5(token + time)) });
            });

            // Login: signature = MD5(request_token + username + password + secret); wrong credentials -> 401.
            app.MapGet("/sessions", (HttpContext ctx) =>
            {
                var q = Query(ctx);
                string rt = q.GetValueOrDefault("request_token"), user = q.GetValueOrDefault("username") ?? "", pass = q.GetValueOrDefault("password") ?? "";
                lock (s)
                {
                    if (rt == null || !s.RequestTokens.Contains(rt)) return J(new { status = 400, message = "Unknown request token." }, 400);
                    var signed = new[] { (user, pass), (user.Replace('+', ' '), pass.Replace('+', ' ')) }
                        .Where(c => Eq(q.GetValueOrDefault("signature"), BackendState.Md5(rt + c.Item1 + c.Item2 + s.Secret))).ToList();
                    if (signed.Count == 0) return J(new { status = 400, message = "Invalid signature." }, 400);
                    var session = s.Login(signed[0].Item1, signed[0].Item2);
                    if (session == null) return J(new { status = 401, message = "Invalid phone number or password." }, 401);
                    var a = session.Account;
                    return J(new
                    {
                        status = 200, success = true, access_token = session.Token, access_secret = BackendState.Md5(session.Token + s.Secret),
                        locale = a?.Locale ?? s.Seed.Guest.Locale, customer_pk = a?.CustomerPk, interval = "3600",
                        cc_expired = a == null ? null : (!a.CardOnFile).ToString().ToLowerInvariant(), service_level = a == null ? null : "Premier",
                        spn = a?.Phone, internet_security = false, is_standalone_hms = false
                    });
                }
            });

            // Logout: signature = MD5(access_token + secret); the token is revoked.
            app.MapDelete("/sessions", (HttpContext ctx) =>
            {
                var q = Query(ctx);
                var tok = q.GetValueOrDefault("access_token");
                lock (s)
                {
                    if (s.SessionFor(tok) == null) return J(new { status = 401, message = "Unknown or revoked access token." }, 401);
                    if (!Eq(q.GetValueOrDefault("signature"), BackendState.Md5(tok + s.Secret))) return J(new { status = 400, message = "Invalid signature." }, 400);
                    s.Sessions.Remove(tok);
                    return J(new { status = 200, success = true });
                }
            });

            app.MapPost("/login/reset_password", async (HttpContext ctx) =>
            {
                var r = (await Body(ctx))?["reset_password"];
                lock (s)
                {
                    var a = s.AccountByPhone(r.Str("phone_number"));
                    if (a == null || !Eq(a.Email, r.Str("email")?.Trim()))
                        return J(new { status = 404, message = "No account matches that phone number and e-mail address." }, 404);
                    return J(new { status = 200, success = true, message = "A password reset link was sent to " + a.Email + "." });
                }
            });
        }

        static void MapActivation(WebApplication app, BackendState s)
        {
            // An activated device answers HTTP 200 with body status 401 (the app reads the body).
            app.MapGet("/activate/device_info/{code}", (HttpContext ctx, string code) => Authed(ctx, s, false, (_, _) =>
            {
                var d = s.Device(code);
                if (d == null) return J(new { status = 404, message = "The specified Telo ID isn't a valid device ID. Please try again." }, 404);
                if (d.Activated) return J(new { status = 401, message = "This device is already activated." });
                return J(new { status = 200, success = true, partner_id = d.PartnerId, cust_type = d.CustType, purchaser_pk = d.PurchaserPk, service = d.Service });
            }));

            app.MapPost("/activate/verify_zip/{zip}", (HttpContext ctx, string zip) => Authed(ctx, s, false, (_, _) =>
                s.Zip(zip) is ZipCode z ? J(new { status = 200, success = true, city = z.City, state = z.State })
                    : J(new { status = 404, message = "Unknown zip code." }, 404)));

            app.MapPost("/address/validate", async (HttpContext ctx) =>
            {
                var form = ctx.Request.HasFormContentType ? await ctx.Request.ReadFormAsync() : null;
                string F(string k) => form?["address[" + k + "]"].ToString() ?? "";
                return Authed(ctx, s, false, (session, _) => ValidateAddress(s, session, F));
            });

            // An area code not in the table is a 404 (the app then shows its error; an empty 200 list showed nothing).
            app.MapGet("/did_request/overlays/{areaCode}", (HttpContext ctx, string areaCode) => Authed(ctx, s, false, (_, _) =>
                s.Seed.AreaCodes.GetValueOrDefault(areaCode) is { } cities ? J(new { status = 200, cities = cities.Keys.Select(c => new object[] { new[] { c }, c }).ToArray() })
                    : J(new { status = 404, message = "Area code " + areaCode + " is not offered.", cities = new object[0] }, 404)));

            app.MapGet("/did_request/overlays/{areaCode}/{city}", (HttpContext ctx, string areaCode, string city) => Authed(ctx, s, false, (_, _) =>
            {
                var numbers = s.Seed.AreaCodes.GetValueOrDefault(areaCode)?.FirstOrDefault(c => Eq(c.Key, city)).Value;
                return numbers == null ? J(new { status = 404, message = "No numbers are offered for " + city + " in area code " + areaCode + ".", numbers = new string[0] }, 404)
                    : J(new { status = 200, numbers = numbers.OrderBy(n => n).ToArray() });
            }));

            app.MapPost("/did_request/reserve/{number}", async (HttpContext ctx, string number) =>
            {
                var body = await Body(ctx);
                return Authed(ctx, s, false, (_, _) =>
                {
                    var (res, status, message) = s.Reserve(number, body.Str("DeviceId"));
                    return res == null ? J(new { status, message }, status) : J(new { status = 200, success = true, reservation_id = res.Id });
                });
            });

            // Creates the account from the activation request; the number and the device become used, and the account can log in.
            app.MapPost("/account/myooma", async (HttpContext ctx) =>
            {
                var body = await Body(ctx);
                return Authed(ctx, s, false, (_, _) => Activate(s, body));
            });

            // Card vault (billing): the page reports success only once a test has set the card billing paid.
            app.MapGet("/payments/vault_url", (HttpContext ctx) => Authed(ctx, s, true, (session, _) =>
            {
                var vt = BackendState.NewKey(24);
                s.VaultTokens[vt] = session.Account.CustomerPk;
                return J(new { status = 200, success = true, url = Base(ctx) + "/payments/vault/" + vt });
            }));

            // Sending the card form (POST) is declined until then: the page hands its decline message to the app's callback.
            app.MapMethods("/payments/vault/{vt}", new[] { "GET", "POST" }, (HttpContext ctx, string vt) =>
            {
                lock (s)
                {
                    var a = s.VaultTokens.TryGetValue(vt, out var pk) ? s.Seed.Accounts.FirstOrDefault(x => x.CustomerPk == pk) : null;
                    if (a == null) return Html("Card details", "<p>This card page has expired.</p>");
                    if (!s.CardBillingPaid)
                        return Html("Card details", (ctx.Request.Method == "POST" ? "<p>The card could not be charged.</p><script>invokeCSharpZenvariaAction(\"The card could not be charged. Payment not completed.\");</script>" : "")
                            + "<p>Enter your card to finish the activation.</p><form method=\"post\"><input name=\"card_number\" placeholder=\"Card number\"/><input name=\"expiry\" placeholder=\"MM/YY\"/><button>Save card</button></form><p>Payment not completed.</p>");
                    a.CardOnFile = true;
                    return Html("Card details", "<p>Your card is on file.</p><script>invokeCSharpZenvariaAction(\"success\");</script>");
                }
            });

            app.MapGet("/legal/billing", (HttpContext ctx) => Authed(ctx, s, false, (_, q) =>
            {
                var t = s.Seed.Legal.GetValueOrDefault(q.GetValueOrDefault("state")?.ToUpperInvariant() ?? "") ?? s.Seed.Legal.GetValueOrDefault("default");
                return t == null ? J(new { status = 404, message = "No billing terms for that state." }, 404)
                    : J(new { status = 200, success = true, body = new { legal_content = new { para1 = t.Title, para2 = t.Html } } });
            }));
        }

        static readonly Dictionary<string, string> Words = new(StringComparer.OrdinalIgnoreCase)
        {
            ["street"] = "St", ["st"] = "St", ["avenue"] = "Ave", ["ave"] = "Ave", ["road"] = "Rd", ["rd"] = "Rd", ["drive"] = "Dr", ["dr"] = "Dr",
            ["boulevard"] = "Blvd", ["blvd"] = "Blvd", ["lane"] = "Ln", ["ln"] = "Ln", ["court"] = "Ct", ["ct"] = "Ct",
            ["n"] = "N", ["s"] = "S", ["e"] = "E", ["w"] = "W", ["ne"] = "NE", ["nw"] = "NW", ["se"] = "SE", ["sw"] = "SW",
        };

        static string Street(string v) => string.Join(" ", v.Replace('.', ' ').Replace(',', ' ').Split(' ', StringSplitOptions.RemoveEmptyEntries)
            .Select(w => Words.TryGetValue(w, out var x) ? x : char.ToUpperInvariant(w[0]) + w.Substring(1).ToLowerInvariant()));

        /// <summary>
        /// Checks the address against the zip table: differences come back as corrections with verified false,
        /// the normalised address is verified. The same corrections are never sent twice in a row, so the app's loop ends.
        /// </summary>
        static IResult ValidateAddress(BackendState s, Session session, Func<string, string> f)
        {
            var z = s.Zip(f("zip"));
            if (z == null || Street(f("address_line1")).Length == 0)
                return J(new { status = 400, verified = false, msg = z == null ? "Please enter a valid Postal Code" : "Please enter a street address" });
            var want = new Dictionary<string, string>
            {
                ["address_line1"] = Street(f("address_line1")), ["address_line2"] = Street(f("address_line2")),
                ["city"] = z.City, ["state"] = z.State, ["zip"] = z.Zip, ["zip4"] = z.Zip4 ?? "",
            };
            var corrections = new JsonObject();
            foreach (var kv in want.Where(kv => kv.Value.Length > 0 && kv.Value != f(kv.Key))) corrections[kv.Key] = kv.Value;
            var key = string.Join("|", want.Values);
            if (corrections.Count == 0)
            {
                session.LastCorrection = null;
                return J(new { status = 200, success = true, verified = true });
            }
            if (session.LastCorrection == key) return J(new { status = 200, verified = false, msg = "The address could not be verified." });
            session.LastCorrection = key;
            return J(new JsonObject { ["status"] = 200, ["verified"] = false, ["msg"] = "Please confirm the corrected address.", ["corrections"] = new JsonObject { ["address"] = corrections } });
        }

        static IResult Activate(BackendState s, JsonNode body)
        {
            IResult Fail(int code, string m) => J(new { status = code, message = m }, code);
            var c = body?["customer"];
            if (c == null) return Fail(400, "The activation request has no customer.");
            var d = s.Device(c.Str("activate_code")) ?? s.Seed.Devices.FirstOrDefault(x => x.PurchaserPk == c.Str("purchaser_pk"));
            if (d == null) return Fail(400, "The device of this activation is unknown.");
            if (d.Activated) return Fail(409, "This device is already activated.");
            var number = BackendState.Phone(c.Str("spn_number") ?? c.Str("phone_number"));
            var res = s.Reservations.FirstOrDefault(r => r.Number == number);
            if (res == null || res.PurchaserPk != d.PurchaserPk || (c.Str("reservation_id") is string rid && rid.Length > 0 && rid != res.Id))
                return Fail(400, "The number " + number + " is not reserved for this device.");
            var password = c.Str("password");
            if (string.IsNullOrEmpty(password)) return Fail(400, "A password is required.");
            var addr = c["address"] as JsonObject;
            var account = new Account
            {
                Phone = number, Password = password, Email = addr.Str("email"), FirstName = addr.Str("first_name"), LastName = addr.Str("last_name"),
                CustomerPk = BackendState.NewKey(), Locale = body.Str("locale"), DeviceCode = d.Code, Address = addr?.DeepClone() as JsonObject,
            };
            s.Seed.Accounts.Add(account);
            s.Reservations.Remove(res);
            d.Activated = true;
            d.OwnerPk = account.CustomerPk;
            return J(new { status = 201, success = true, customer_pk = account.CustomerPk }, 201);
        }

        static void MapServices(WebApplication app, BackendState s)
        {
            app.MapGet("/service/lte/plan", (HttpContext ctx) => Authed(ctx, s, false, (_, _) =>
                J(new JsonObject { ["status"] = 200, ["success"] = true, ["options"] = new JsonArray(s.Seed.Plans.Select(p => (JsonNode)p.DeepClone()).ToArray()) })));

            // Plan activation (billing): declined unless a test has set LTE billing paid.
            app.MapPost("/service/lte/plan", async (HttpContext ctx) =>
            {
                var body = await Body(ctx);
                return Authed(ctx, s, true, (session, _) =>
                {
                    var plan = s.Seed.Plans.FirstOrDefault(p => JsonNode.DeepEquals(p["plan"], body?["plan"]));
                    var imei = body?["attributes"].Str("imei") ?? "";
                    if (plan == null) return J(new { status = 400, message = "Unknown plan." }, 400);
                    if (imei.Length < 14 || !imei.All(char.IsDigit)) return J(new { status = 400, message = "A valid IMEI is required." }, 400);
                    if (!s.LteBillingPaid) return J(new { status = 402, message = "Payment declined: the plan could not be charged." }, 402);
                    session.Account.Lte = new LteService { Plan = plan["plan"].DeepClone(), Imei = imei, Iccid = body["attributes"].Str("iccid") };
                    return J(new { status = 200, verified = true, success = true });
                });
            });

            app.MapGet("/service/lte/store", (HttpContext ctx) => Authed(ctx, s, false, (session, _) =>
                J(new { status = 200, success = true, redirect_url = Base(ctx) + "/market?access_token=" + session.Token })));

            app.MapGet("/market", () => Html("Zenvaria Market", string.Concat(s.Seed.Plans.Select(p => $"<h2>{WebUtility.HtmlEncode(p.Str("title"))}</h2><p>{WebUtility.HtmlEncode(p.Str("price"))}</p>"))));

            app.MapGet("/pages/{**name}", (string name) => s.Seed.Pages.TryGetValue(name, out var p)
                ? Html(p.Title, p.Html ?? "<p>" + WebUtility.HtmlEncode(p.Body) + "</p>") : Results.Content("<html><body><h1>Not found</h1></body></html>", "text/html", null, 404));

            // Delete Account (opened in the browser): a form; sending the account's phone number and password deletes it and its sessions.
            app.MapMethods("/pages/account-delete", new[] { "GET", "POST" }, async (HttpContext ctx) =>
            {
                var form = ctx.Request.HasFormContentType ? await ctx.Request.ReadFormAsync() : null;
                var p = s.Seed.Pages["account-delete"];
                lock (s)
                {
                    var a = form == null ? null : s.AccountByPhone(form["phone_number"]);
                    if (a == null || a.Password != form["password"])
                        return Html(p.Title, (form == null ? "" : "<p>The phone number or password is wrong.</p>") + "<p>" + WebUtility.HtmlEncode(p.Body) + "</p><form method=\"post\">"
                            + "<input name=\"phone_number\" placeholder=\"Phone number\"/><input name=\"password\" type=\"password\" placeholder=\"Password\"/><button>Delete my account</button></form>");
                    s.Seed.Accounts.Remove(a);
                    foreach (var gone in s.Sessions.Values.Where(x => x.Account == a).ToList()) s.Sessions.Remove(gone.Token);
                    return Html(p.Title, "<p>The Zenvaria account " + a.Phone + " and its data have been deleted.</p>");
                }
            });

            app.MapPost("/telo/lteservice", async (HttpContext ctx) =>
            {
                var body = await Body(ctx);
                return Authed(ctx, s, false, (_, _) =>
                {
                    if (body.Str("lms_token") != s.Seed.LmsToken) return J(new { status = 403, message = "Invalid LMS token." }, 403);
                    var d = s.DeviceByMyxid(body.Str("myxID"));
                    if (d == null) return J(new { status = 404, message = "Unknown device." }, 404);
                    var lte = s.Seed.Accounts.FirstOrDefault(a => a.CustomerPk == d.OwnerPk && d.OwnerPk != null)?.Lte;
                    var now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                    if (lte == null) return J(new { status = 200, success = true, parameters = new Dictionary<string, string>(), timestamp = now });
                    var n = s.LteReadings++;
                    // The connection type, carrier, band, rsrq and version numbers are the device's (seed.json "lteStatus").
                    var all = new Dictionary<string, string>(d.LteStatus)
                    {
                        ["device_registered"] = "true", ["zenvaria_service_status"] = "live", ["lte_dongle"] = "active",
                        ["lte_state"] = "up", ["imei"] = lte.Imei, ["iccid"] = lte.Iccid, ["sinr"] = (7 + n % 3).ToString(), ["rssi"] = (-68 - n % 5).ToString(),
                        ["rsrp"] = (-100 + n % 4).ToString(), ["signal_quality"] = "3",
                    };
                    var wanted = body["parameters"]?.AsArray().Select(p => p?.ToString()).ToList();
                    return J(new { status = 200, success = true, parameters = all.Where(kv => wanted == null || wanted.Contains(kv.Key)).ToDictionary(kv => kv.Key, kv => kv.Value), timestamp = now });
                });
            });

            app.MapPost("/telo/lteservice/register", async (HttpContext ctx) =>
            {
                var body = await Body(ctx);
                return Authed(ctx, s, false, (_, _) =>
                {
                    if (body.Str("lms_token") != s.Seed.LmsToken) return J(new { status = 403, message = "Invalid LMS token." }, 403);
                    if (s.DeviceByMyxid(body.Str("myx_id")) is not Device d) return J(new { status = 404, message = "Unknown device." }, 404);
                    d.DongleRegistered = true;
                    return J(new { status = 200, message = "" });
                });
            });

            app.MapGet("/res/account/services", (HttpContext ctx) => Authed(ctx, s, true, (session, _) =>
            {
                var d = s.Device(session.Account.DeviceCode);
                var mac = d == null ? null : string.Join("-", Enumerable.Range(0, 3).Select(i => d.Myxid.Substring(i * 4, 4)));
                return J(new
                {
                    status = 200, success = true,
                    services = new
                    {
                        service_level = d?.Service, system = new { name = d?.Name, mac_address = mac, activation_code = d?.Code },
                        subscriptions = new { tier = new { title = d?.Tier } }, taxes_and_fees = new { value = true, title = "Taxes and Fees" },
                        feature_subscriptions = session.Account.Lte == null ? new string[0] : new[] { session.Account.Lte.Plan.Str("title") },
                        feature_options = new { },
                    }
                });
            }));

            app.MapGet("/account/device/{myxId}", (HttpContext ctx, string myxId) => Authed(ctx, s, true, (_, _) =>
            {
                var d = s.DeviceByMyxid(myxId);
                if (d == null) return J(new { status = 404, message = "Unknown device." }, 404);
                return J(new { status = 200, success = true, body = new { device_info = new { device_details = new { DeviceID = d.Myxid, PurchCustPK = d.PurchaserPk, RegCustPK = d.OwnerPk, Status = d.Activated ? "live" : "inactive", PartnerID = d.PartnerId, attributes = new { hwRev = d.HwRev } } } } });
            }));

            // Push server (status "success"/"error").
            IResult Push(HttpContext ctx, Func<IResult> f) => Authed(ctx, s, false, (_, _) =>
                s.PushServerDown ? J(new { status = "error", error = "Push server unavailable." }, 503) : f());
            app.MapPost("/notification/register", async (HttpContext ctx) =>
            {
                var b = await Body(ctx);
                return Push(ctx, () =>
                {
                    if (string.IsNullOrEmpty(b.Str("app_name"))) return J(new { status = "error", error = "app_name is required" }, 400);
                    if (string.IsNullOrEmpty(b.Str("name")) || string.IsNullOrEmpty(b.Str("token"))) return J(new { status = "error", error = "name and token are required" }, 400);
                    s.PushRegistrations.RemoveAll(r => r.Token == b.Str("token") && (r.Name == b.Str("name") || b["overwrite"]?.GetValue<bool>() == true));
                    s.PushRegistrations.Add(new PushRegistration { Name = b.Str("name"), Token = b.Str("token"), Os = b.Str("os"), AppName = b.Str("app_name"), Production = b["production"]?.GetValue<bool>() == true });
                    return J(new { status = "success", events = false });
                });
            });
            app.MapDelete("/notification/register", async (HttpContext ctx) =>
            {
                var b = await Body(ctx);
                return Push(ctx, () =>
                {
                    var removed = s.PushRegistrations.RemoveAll(r => r.Name == b.Str("name") && r.Token == b.Str("token"));
                    return J(new { status = "success", removed });
                });
            });
            app.MapPost("/notification/alias", async (HttpContext ctx) =>
            {
                var b = await Body(ctx);
                return Push(ctx, () =>
                {
                    foreach (var r in s.PushRegistrations.Where(r => r.Token == b.Str("token"))) r.Name = b.Str("name");
                    return J(new { status = "success", events = false });
                });
            });
            app.MapPost("/notification/send", async (HttpContext ctx) =>
            {
                var b = await Body(ctx);
                return Push(ctx, () =>
                {
                    if (string.IsNullOrEmpty(b.Str("app_name"))) return J(new { status = "error", error = "app_name is required" }, 400);
                    var targets = s.PushRegistrations.Where(r => r.Name == b.Str("name") && r.AppName == b.Str("app_name")).ToList();
                    s.SentPushes.Add(b.DeepClone());
                    // The push service: each phone registered under the name gets a data message (the type as its category).
                    foreach (var r in targets)
                        s.WaitingPushes.Add((r.Token, new Dictionary<string, string> { ["category"] = b.Str("type"), ["body"] = b.Str("text") }));
                    return J(new { status = "success", sent = targets.Count });
                });
            });
            // The phone's Firebase stand-in fetches the messages waiting for its token (each once).
            app.MapGet("/push/messages", (HttpContext ctx) =>
            {
                var token = Query(ctx).GetValueOrDefault("token");
                lock (s)
                {
                    var messages = s.WaitingPushes.Where(m => m.Token == token).Select(m => m.Data).ToList();
                    s.WaitingPushes.RemoveAll(m => m.Token == token);
                    return J(messages);
                }
            });

            // Log upload from the native logging library: kept, answered with success.
            app.MapPost("/csl/upload", async (HttpContext ctx) =>
            {
                var text = await new System.IO.StreamReader(ctx.Request.Body).ReadToEndAsync();
                lock (s)
                {
                    s.Uploads.Add(new Upload { ContentType = ctx.Request.ContentType, ApiKey = ctx.Request.Headers["x-api-key"], UserKey = ctx.Request.Headers["x-user-key"], Body = text, Received = DateTime.UtcNow });
                    return J(new { status = 200, success = true, received = s.Uploads.Count });
                }
            });
        }

        /// <summary>
        /// Read-only: the backend's data, for a look during a run. Billing is set paid only by a test's own code (BackendHost.State).
        /// </summary>
        static void MapTestControl(WebApplication app, BackendState s)
        {
            app.MapGet("/test/state", () =>
            {
                lock (s)
                    return J(new
                    {
                        billing = new { card = s.CardBillingPaid, lte = s.LteBillingPaid },
                        accounts = s.Seed.Accounts.Select(a => new { phone = a.Phone, customer_pk = a.CustomerPk, device = a.DeviceCode, card_on_file = a.CardOnFile, lte = a.Lte == null ? null : new { plan = a.Lte.Plan, imei = a.Lte.Imei, iccid = a.Lte.Iccid } }),
                        devices = s.Seed.Devices.Select(d => new { code = d.Code, myxid = d.Myxid, activated = d.Activated, owner = d.OwnerPk }),
                        reservations = s.Reservations.Select(r => new { id = r.Id, number = r.Number, purchaser_pk = r.PurchaserPk }),
                        free_numbers = s.Seed.AreaCodes,
                        sessions = s.Sessions.Values.Select(x => new { token = x.Token, user = x.Account?.Phone ?? "guest" }),
                        push_registrations = s.PushRegistrations.Select(r => new { name = r.Name, token = r.Token, os = r.Os, app_name = r.AppName }),
                        pushes_sent = s.SentPushes,
                        uploads = s.Uploads.Select(u => new { content_type = u.ContentType, received = u.Received, body = u.Body }),
                    });
            });
        }
    }
}
