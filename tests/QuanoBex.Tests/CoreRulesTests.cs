/*
 * Checks three service rules with fakes. The authentication service's token handshake and
 * signatures are tested, along with the REST service's timeout against a server that accepts
 * connections but never replies. The device repository's single token renewal after a 401 is
 * tested too. NewAuthenticationService records the signature argument of each repository call, so
 * tests can compare it with an MD5 chain recomputed from the same secret.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using GalriTo.DataStructures.Interfaces;
using Xunit;
using Zenvaria.DataStructures.Models.Base;
using Zenvaria.DataStructures.Models.Authentication;
using Zenvaria.Interfaces.BleServices;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.Authentication;
using Zenvaria.Interfaces.Services;
using Zenvaria.DataStructures.Models.ResAccount;
using Zenvaria.Repositories.BaseRepositories;
using Zenvaria.RestRepositories.Repositories.DeviceInfo;
using Zenvaria.Services.Services;

namespace QuanoBex.Tests
{
    public class CoreRulesTests
    {
        /// <summary>
        /// Used by the fake to derive the request token and by the test to recompute the expected
        /// signature.
        /// </summary>
        private const string Secret = "qb-local-app-secret";

        private static (AuthenticationService Service, List<string> Signatures) NewAuthenticationService(bool honestServer)
        {
            var signatures = new List<string>();
            var repository = Fake<IAuthenticationRepository>.Of(
                ("GetRequestTokenAsync", a =>
                {
                    // Argument 3 of each repository call is recorded in call order. The request
                    // token is the MD5 of argument 1 plus the secret.
                    signatures.Add((string)a[3]);
                    var token = Fakes.Md5((string)a[1] + Secret);
                    // An honest server's RequestSecret is the MD5 of the token plus argument 0.
                    // Otherwise it is a fixed string that does not match.
                    return Task.FromResult(new RequestTokenResponse { Success = true, RequestToken = token, RequestSecret = honestServer ? Fakes.Md5(token + (string)a[0]) : "forged" });
                }),
                ("GetAccessTokenAsync", a =>
                {
                    signatures.Add((string)a[3]);
                    return Task.FromResult(new AccessTokenResponse { Success = true, AccessToken = "access-1" });
                }));
            var service = new AuthenticationService(repository, Fakes.NewAppModel(),
                Fake<ICrossDeviceInfoRepository>.Of(("GenerateAppId", a => "hard-1")),
                Fake<IMd5HashRepository>.Of(("GetMd5HexDigest", a => Fakes.Md5((string)a[0]))),
                new ConfigService(Fakes.NewAppModel()), new Lazy<IPushNotificationService>(() => null), new Lazy<IZenvariaBleStatusService>(() => null),
                null, null, null, null);
            return (service, signatures);
        }

        [Fact]
        public async Task Login_ChecksTheRequestTokenAndSignsTheCredentials()
        {
            var (service, signatures) = NewAuthenticationService(honestServer: true);
            var response = await service.GetAccessTokenAsync("5551234567", "pw", CancellationToken.None);

            Assert.Equal("access-1", response.AccessToken);
            // Worked chain: token = MD5("hard-1" + secret), then signature = MD5(token + phone +
            // password + secret). Index 1 is the access-token call.
            Assert.Equal(Fakes.Md5(Fakes.Md5("hard-1" + Secret) + "5551234567" + "pw" + Secret), signatures[1]);

            (service, signatures) = NewAuthenticationService(honestServer: false);
            response = await service.GetAccessTokenAsync("5551234567", "pw", CancellationToken.None);

            // With the forged request secret there is no access token and the status is
            // BadRequest. Only one signature was recorded, so the access-token call was never
            // made.
            Assert.Null(response.AccessToken);
            Assert.Equal(HttpStatusCode.BadRequest, response.HttpStatusCode);
            Assert.Single(signatures);
        }

        [Fact]
        public async Task ServerThatNeverAnswers_TimesOutIntoAnErrorResponse()
        {
            // Port 0 lets the system pick a free port. The listener accepts connections but never
            // sends a reply.
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            // The 300 ms client timeout is what turns the silent server into a RequestTimeout
            // response.
            var rest = new ZenvariaRestService(Fake<ILoggerService>.Of(), Fake<ICslRepository>.Of(), Fake<IJsonDataFilterService>.Of(),
                new HttpClientRepository { Timeout = TimeSpan.FromMilliseconds(300) }, null, null);

            var response = await rest.GetData<ZenvariaServiceRestResponse>(new Uri($"http://127.0.0.1:{((IPEndPoint)silent.LocalEndpoint).Port}/"), CancellationToken.None);

            // The null-conditional makes a null response fail the assertion instead of throwing.
            Assert.Equal(HttpStatusCode.RequestTimeout, response?.HttpStatusCode);
            silent.Stop();
        }

        [Fact]
        public async Task AuthenticatedRequest_RenewsARefusedTokenOnceOnTheNewerApi()
        {
            // The backend refuses the held token and then the renewed one too.
            var uris = new List<Uri>();
            var rest = Fake<IZenvariaRestService>.Of(("GetData", a =>
            {
                uris.Add((Uri)a[0]);
                // Calls 1 to 4 get Unauthorized, since the count is below 5, so any call the
                // repository makes here is refused.
                return Task.FromResult(new ActivatedDeviceInfo { HttpStatusCode = uris.Count < 5 ? HttpStatusCode.Unauthorized : HttpStatusCode.OK });
            }));
            var authentication = Fake<IAuthenticationService>.Of(
                ("AddAccessTokenToParamsAsync", a => { ((IDictionary<string, object>)a[0]).TryAdd("access_token", "held"); return Task.FromResult(false); }),
                ("ResetAccessTokenParamAsync", a => { ((IDictionary<string, object>)a[0])["access_token"] = "renewed"; return Task.CompletedTask; }));
            var repository = new ActivatedAccountDeviceRepository(null, new ConfigService(Fakes.NewAppModel()), null, authentication, null, null, null, null, rest);

            var info = await repository.GetActivatedDeviceInfoAsync("39E388");

            Assert.Equal(HttpStatusCode.Unauthorized, info.HttpStatusCode);
            // Exactly two calls went out on the v2 path, the second with the renewed token, so a
            // second refusal is returned rather than retried.
            Assert.Equal(new[] { "/v2/account/device/39E388?access_token=held", "/v2/account/device/39E388?access_token=renewed" }, uris.ConvertAll(u => u.PathAndQuery));
        }
    }
}
