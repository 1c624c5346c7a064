using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TalleRex.Desktop.Agent.Common.Model;
using TalleRex.Desktop.Agent.Common.Service.Services;
using TalleRex.Desktop.Agent.Common.Service.Setting;
using Xunit;

namespace TalleRex.DesktopAgent.Tests
{
    public class MigrationTests : IDisposable
    {
        private const string Sid = "S-1-5-21-1000-2000-3000-1001";

        public MigrationTests()
        {
            MigrationRegistry.DeleteAll(Sid);
            DeviceSettingsHelper.SetCredentials(DeviceSettings.Inst, DeviceSettingKeys.ApiKey, null);
            AuthenticationService.Inst.ResetToken();
        }

        public void Dispose()
        {
            MigrationRegistry.DeleteAll(Sid);
            DeviceSettingsHelper.SetCredentials(DeviceSettings.Inst, DeviceSettingKeys.ApiKey, null);
            AuthenticationService.Inst.ResetToken();
        }

        private static HttpStandIn Server(Func<HttpStandIn.Request, Tuple<int, string>> rest) => new HttpStandIn(r =>
            r.Path == "/api/v2/authentication/RequestUserToken"
                ? Tuple.Create(200, JsonConvert.SerializeObject(new { Token = "jwt-m", ValidFrom = DateTime.UtcNow, Expiration = DateTime.UtcNow.AddHours(1) }))
                : rest(r));

        [Fact]
        public void CircuitBreakerFailureIsReportedAndStaysQueuedWhileTheServerFails()
        {
            int status = 500;
            using (var server = Server(r => Tuple.Create(r.Path == "/api/v2/device/SetAzureAdMigrationStatus" ? status : 404, "")))
            {
                SystemApiService.Inst.SetApiKey(new ApiKeyModel { Url = server.BaseUrl, Key = "key-m" });

                AzureAdMigrationService.TryReportCircuitBreakerFailure(Sid, "CircuitBreaker: BitLocker is active on C:");

                Assert.Equal("MigrationError", MigrationRegistry.GetStatus(Sid));
                var pending = JObject.Parse(MigrationRegistry.GetStatusPending(Sid));
                Assert.Equal("CircuitBreaker: BitLocker is active on C:", (string)pending["Message"]);

                status = 200;
                AzureAdMigrationService.TryReportCircuitBreakerFailure(Sid, "again");

                Assert.Null(MigrationRegistry.GetStatusPending(Sid));
                Assert.Contains("\"Message\":\"again\"", server.Requests.Last(r => r.Path == "/api/v2/device/SetAzureAdMigrationStatus").Body);
            }
        }

        [Fact]
        public void ServerDisablingMigrationFlushesPendingStatusAndClearsUserState()
        {
            MigrationRegistry.SetStatus(Sid, "Started");
            MigrationRegistry.SetStatusPending(Sid, "{\"Status\":\"CopyCompleted\"}");
            MigrationRegistry.SetContext(Sid, new AzureAdMigrationContext { CurrentUserSid = Sid, NewUserName = "anna@contoso.example" });
            using (var server = Server(r =>
                r.Path == "/api/v2/setting/GetSingleDeviceSettings" ? Tuple.Create(200, "{\"AzureAdMigrationStatus\":0}")
                : r.Path == "/api/v2/device/SetAzureAdMigrationStatus" ? Tuple.Create(200, "")
                : Tuple.Create(404, "")))
            {
                SystemApiService.Inst.SetApiKey(new ApiKeyModel { Url = server.BaseUrl, Key = "key-m2" });

                SystemSettingsService.Inst.ResetOrgAndDeviceSettings();

                Assert.Equal("{\"Status\":\"CopyCompleted\"}", server.Requests.Single(r => r.Path == "/api/v2/device/SetAzureAdMigrationStatus").Body);
                Assert.DoesNotContain(Sid, MigrationRegistry.GetAllMigrationSids());
                Assert.Null(MigrationRegistry.GetContext(Sid));
            }
        }
    }
}
