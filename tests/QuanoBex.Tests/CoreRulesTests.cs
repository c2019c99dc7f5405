using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using Zenvaria.DataStructures.Enums;
using Zenvaria.DataStructures.Models.Authentication;
using Zenvaria.DataStructures.Models.LteService;
using Zenvaria.DataStructures.Models.ResAccount;
using Zenvaria.Interfaces.BleServices;
using Zenvaria.Interfaces.Extensions;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.Authentication;
using Zenvaria.Interfaces.Repositories.DeviceInfo;
using Zenvaria.Interfaces.Repositories.LMS;
using Zenvaria.Interfaces.Services;
using Zenvaria.Services.Services;

namespace QuanoBex.Tests
{
    public class CoreRulesTests
    {
        private const string Secret = "qb-local-app-secret";

        private static (AuthenticationService Service, List<string> Signatures) NewAuthenticationService(bool honestServer)
        {
            var signatures = new List<string>();
            var repository = Fake<IAuthenticationRepository>.Of(
                ("GetRequestTokenAsync", a =>
                {
                    signatures.Add((string)a[3]);
                    var token = Fakes.Md5((string)a[1] + Secret);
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
            Assert.Equal(Fakes.Md5(Fakes.Md5("hard-1" + Secret) + "5551234567" + "pw" + Secret), signatures[1]);

            (service, signatures) = NewAuthenticationService(honestServer: false);
            response = await service.GetAccessTokenAsync("5551234567", "pw", CancellationToken.None);

            Assert.Null(response.AccessToken);
            Assert.Equal(HttpStatusCode.BadRequest, response.HttpStatusCode);
            Assert.Single(signatures);
        }

        [Fact]
        public async Task LteStatus_ReadsTheAnswerAndMarksTheAdapter()
        {
            var appModel = Fakes.NewAppModel();
            appModel.ActivationInfo.DeviceCode = "39E3882";
            string askedMyxId = null;
            var parameters = new Dictionary<string, string>();
            var repository = Fake<ILteManagerRepository>.Of(("GetStatusAsync", a =>
            {
                askedMyxId = (string)a[0];
                return Task.FromResult(new LteServiceResponse { Status = 200, Parameters = parameters, TimeStamp = 1548296160264 });
            }));
            var service = new LteStatusService(repository, appModel, null, null, null);

            Assert.Null(await service.GetStatusAsync());
            Assert.False(await service.CheckIfLteAdapterExistsAsync());
            Assert.Equal("00186139E388", askedMyxId);

            parameters["connection_type"] = "lte";
            parameters["zenvaria_service_status"] = "live";
            parameters["rsrp"] = "-100";
            var status = await service.GetStatusAsync();

            Assert.Equal(TeloConnectionTypeEnum.lte, status.ConnectionType);
            Assert.True(status.ZenvariaServiceLive);
            Assert.Equal(-100, service.GetRsrpValue(status));
            Assert.Equal(new DateTime(2019, 1, 24, 2, 16, 0, 264, DateTimeKind.Utc), status.Timestamp);
            Assert.True(await service.CheckIfLteAdapterExistsAsync());
            Assert.True(appModel.ActivationInfo.HasLteAdapterFeature());
        }

        [Fact]
        public async Task DeviceCodes_FollowTheActivationCodeAndQrRules()
        {
            var appModel = Fakes.NewAppModel();
            var service = new DeviceCodeService(appModel,
                Fake<IResAccountRepository>.Of(("GetServicesAsync", a => Task.FromResult(new ResAccountResponse
                {
                    Status = 200, Services = new ResAccountServices { System = new ResAccountSystem { MacAddress = "0018-6139-E388" } }
                }))),
                Fake<IActivatedAccountDeviceRepository>.Of());

            Assert.Equal("39E3882", service.VerifyTeloDeviceId(" 39e3882 "));
            Assert.Null(service.VerifyTeloDeviceId("39E388"));
            Assert.Null(service.VerifyTeloDeviceId("39E38-2"));

            const string qr = "IMEI:351792090000293;ICCID:89011202000235358162";
            Assert.Equal("351792090000293", service.GetImeiFromQrCode(qr));
            Assert.Equal("89011202000235358162", service.GetIccidFromQrCode(qr));
            Assert.False(service.GetImeiFromQrCode("not a code").IsValidImei());
            Assert.True("3517920900002900".IsValidImei());
            Assert.False("35179209000029A".IsValidImei());

            Assert.Equal("39E3885", await service.GetActivationCodeAsync());
            appModel.ActivationInfo.DeviceCode = "ABC1234";
            Assert.Equal("ABC1234", await service.GetActivationCodeAsync());
            Assert.Null(await service.HasTeloAir2ProductFeatureAsync("ABC1234"));
        }

        [Fact]
        public void QueryString_JoinsEncodedPairsWithTheGivenSeparator()
        {
            var parameters = new Dictionary<string, object> { { "client", "mobile" }, { "access_token", "a b&c" } };

            Assert.Equal("client=mobile,access_token=a%20b%26c", parameters.ToQueryString(","));
            Assert.Equal("client=mobile&access_token=a%20b%26c", parameters.ToQueryString());
            Assert.Equal("state=NY", new Dictionary<string, object> { { "state", "NY" } }.ToQueryString(","));
        }
    }
}
