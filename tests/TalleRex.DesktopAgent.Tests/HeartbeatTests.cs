using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TalleRex.Desktop.Agent.Common.Model;
using TalleRex.Desktop.Agent.Common.Service.Services;
using TalleRex.Desktop.Agent.Common.Service.Setting;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands;
using Xunit;

namespace TalleRex.DesktopAgent.Tests
{
    public class HeartbeatTests : IDisposable
    {
        public HeartbeatTests()
        {
            DeviceSettingsHelper.SetCredentials(DeviceSettings.Inst, DeviceSettingKeys.ApiKey, null);
            AuthenticationService.Inst.ResetToken();
            HeartbeatService.Inst.ResetCache();
        }

        public void Dispose()
        {
            DeviceSettingsHelper.SetCredentials(DeviceSettings.Inst, DeviceSettingKeys.ApiKey, null);
            AuthenticationService.Inst.ResetToken();
        }

        private static string Token() => JsonConvert.SerializeObject(new
        {
            Token = "jwt-hb",
            ValidFrom = DateTime.UtcNow,
            Expiration = DateTime.UtcNow.AddHours(1)
        });

        private static AgentCommand WriteLog(int id, string message) => new AgentCommand
        {
            Id = id,
            CommandType = typeof(WriteLogCommand).AssemblyQualifiedName,
            SerializedContent = JsonConvert.SerializeObject(new WriteLogCommand { Source = "Portal", Message = message, Type = WriteLogCommandLogType.Info })
        };

        [Fact]
        public void HeartbeatIsSentAndReturnedCommandsAreRunAndReportedBack()
        {
            var answer = JsonConvert.SerializeObject(new AgentResult { CommandsToExecute = new[] { WriteLog(11, "first"), WriteLog(12, "second") } });
            using (var server = new HttpStandIn(r =>
                r.Path == "/api/v2/authentication/RequestUserToken" ? Tuple.Create(200, Token())
                : r.Path == "/api/v2/heartbeats/Heartbeat" ? Tuple.Create(200, answer)
                : r.Path == "/api/v2/heartbeats/CommandExecuted" ? Tuple.Create(200, "")
                : Tuple.Create(404, "")))
            {
                SystemApiService.Inst.SetApiKey(new ApiKeyModel { Url = server.BaseUrl, Key = "key-hb" });
                var userGuid = Guid.NewGuid();

                var result = HeartbeatService.Inst.Heartbeat(true, userGuid, "anna", null);

                Assert.Equal(HeartbeatResult.Successful, result);
                var beat = server.Requests.Single(r => r.Path == "/api/v2/heartbeats/Heartbeat");
                Assert.Equal("Bearer jwt-hb", beat.Authorization);
                var model = JObject.Parse(beat.Body);
                Assert.Equal(userGuid, model["Guid"].ToObject<Guid>());
                Assert.Equal("anna", (string)model["UserName"]);
                Assert.Equal(Environment.MachineName, (string)model["DeviceName"]);
                var reported = server.Requests.Where(r => r.Path == "/api/v2/heartbeats/CommandExecuted").Select(r => r.Query).ToArray();
                Assert.Equal(new[] { "?commandId=11", "?commandId=12" }, reported);
            }
        }

        [Fact]
        public void RejectedHeartbeatIsUnauthorizedAndRunsNoCommand()
        {
            using (var server = new HttpStandIn(r =>
                r.Path == "/api/v2/authentication/RequestUserToken" ? Tuple.Create(200, Token())
                : r.Path == "/api/v2/heartbeats/Heartbeat" ? Tuple.Create(403, "")
                : Tuple.Create(404, "")))
            {
                SystemApiService.Inst.SetApiKey(new ApiKeyModel { Url = server.BaseUrl, Key = "key-hb2" });

                var result = HeartbeatService.Inst.Heartbeat(false, Guid.NewGuid(), "anna", null);

                Assert.Equal(HeartbeatResult.UnauthorizedAccess, result);
                Assert.DoesNotContain(server.Requests, r => r.Path == "/api/v2/heartbeats/CommandExecuted");
            }
        }

        [Fact]
        public void HeartbeatWithoutApiKeyFails()
        {
            Assert.Equal(HeartbeatResult.Failed, HeartbeatService.Inst.Heartbeat(false, Guid.NewGuid(), "anna", null));
        }
    
        [Fact]
        public void StartedServiceSendsTheDeviceHeartbeatAndRelaysTheUserHeartbeat()
        {
            var answer = JsonConvert.SerializeObject(new AgentResult { CommandsToExecute = new[] { WriteLog(21, "from service") } });
            using (var server = new HttpStandIn(r =>
                r.Path == "/api/v2/authentication/RequestUserToken" ? Tuple.Create(200, Token())
                : r.Path == "/api/v2/heartbeats/Heartbeat" ? Tuple.Create(200, answer)
                : r.Path == "/api/v2/heartbeats/CommandExecuted" ? Tuple.Create(200, "")
                : Tuple.Create(404, "")))
            {
                SystemApiService.Inst.SetApiKey(new ApiKeyModel { Url = server.BaseUrl, Key = "key-svc" });
                var service = new TalleRex.Desktop.Agent.Service.AgentService();
                service.StartAgent();
                try
                {
                    var deadline = DateTime.UtcNow.AddSeconds(30);
                    while (DateTime.UtcNow < deadline && !server.Requests.Any(r => r.Path == "/api/v2/heartbeats/CommandExecuted"))
                        System.Threading.Thread.Sleep(100);

                    Assert.Contains(server.Requests, r => r.Path == "/api/v2/heartbeats/CommandExecuted" && r.Query == "?commandId=21");

                    // The user-session program's heartbeat reaches the server through the service's local endpoint.
                    TalleRex.Desktop.Agent.Common.Singleton<TalleRex.Desktop.Agent.Common.User.Services.CommunicationService>.Inst.Heartbeat();
                    var userBeat = server.Requests.Last(r => r.Path == "/api/v2/heartbeats/Heartbeat");
                    Assert.Equal(System.Security.Principal.WindowsIdentity.GetCurrent().Name, (string)JObject.Parse(userBeat.Body)["UserName"]);
                }
                finally
                {
                    service.StopAgent();
                    // Stopping the service stops the process-wide heartbeat for good; the other tests
                    // in this process need it running again.
                    typeof(HeartbeatService).GetField("_stoped", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                        .SetValue(HeartbeatService.Inst, false);
                }
            }
        }
    }
}
