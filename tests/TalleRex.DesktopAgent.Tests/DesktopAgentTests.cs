using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using NLog;
using NLog.Config;
using NLog.Targets;
using TalleRex.Desktop.Agent.Common.Model;
using TalleRex.Desktop.Agent.Common.Service.Services;
using TalleRex.Desktop.Agent.Common.Service.Setting;
using TalleRex.Desktop.Agent.Common.Services;
using TalleRex.Desktop.Agent.Common.Settings;
using TalleRex.Desktop.Agent.Common.User.Services;
using TalleRex.EnterpriseServer.Base.PasswordFilter;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands;
using TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteApps;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TalleRex.DesktopAgent.Tests
{
    public class DesktopAgentTests : IDisposable
    {
        public DesktopAgentTests()
        {
            // Each test starts from a device with no stored key and no cached token.
            DeviceSettingsHelper.SetCredentials(DeviceSettings.Inst, DeviceSettingKeys.ApiKey, null);
            AuthenticationService.Inst.ResetToken();
        }

        public void Dispose()
        {
            DeviceSettingsHelper.SetCredentials(DeviceSettings.Inst, DeviceSettingKeys.ApiKey, null);
            AuthenticationService.Inst.ResetToken();
        }

        private static string TokenJson(string token) => JsonConvert.SerializeObject(new
        {
            Token = token,
            ValidFrom = DateTime.UtcNow,
            Expiration = DateTime.UtcNow.AddHours(1)
        });

        [Fact]
        public void BackupSyncsActiveObjectsReachTheBackupPackage()
        {
            using (var server = new HttpStandIn(r =>
                r.Path == "/api/v2/authentication/RequestUserToken" ? Tuple.Create(200, TokenJson("jwt-veeam"))
                : Tuple.Create(r.Path == "/api/v2/backup/SyncBackups" ? 200 : 404, "")))
            {
                SystemApiService.Inst.SetApiKey(new ApiKeyModel { Url = server.BaseUrl, Key = "key-veeam" });
                var active = new[] { Guid.NewGuid(), Guid.NewGuid() };

                // The upload of a run (RunInternal reads the rest from the Veeam database, which is not here).
                typeof(VeeamSyncService).GetMethod("Sync", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(VeeamSyncService.Inst, new object[] { SystemApiService.Inst.GetAgentAccessModel(), null, null, null, null, null, active, null, null });

                // Bound as the server's backup/SyncBackups action binds it (Newtonsoft).
                var package = JsonConvert.DeserializeObject<TalleRex.EnterpriseServer.Base.WindowsAgent.BackupPackage>(server.Requests.Single(r => r.Path == "/api/v2/backup/SyncBackups").Body);
                Assert.Equal(active, package.ActiveObjectGuids);
            }
        }

        [Fact]
        public void ServerCallCarriesTheTokenIssuedForTheStoredApiKey()
        {
            using (var server = new HttpStandIn(r =>
                r.Path == "/api/v2/authentication/RequestUserToken" ? Tuple.Create(200, TokenJson("jwt-1"))
                : r.Authorization == "Bearer jwt-1" ? Tuple.Create(200, "{\"Answer\":42}")
                : Tuple.Create(401, "")))
            {
                SystemApiService.Inst.SetApiKey(new ApiKeyModel { Url = server.BaseUrl, Key = "key-1" });

                var access = SystemApiService.Inst.GetAgentAccessModel();
                var result = SystemApiService.Inst.GetFromApi(access, "/api/v2/setting/GetOrgDeviceSettings", true);

                Assert.Equal("{\"Answer\":42}", result);
                var tokenRequest = JsonConvert.DeserializeObject<AgentAccount>(server.Requests.First().Body);
                Assert.Equal("key-1", tokenRequest.ApiKey);
                Assert.Equal(GuidService.Inst.GetDeviceGuid(), tokenRequest.DeviceGuid);
                Assert.Equal("/api/v2/setting/GetOrgDeviceSettings", server.Requests.Last().Path);
            }
        }

        [Fact]
        public void RejectedTokenIsReplacedAndTheCallRetriedOnce()
        {
            int issued = 0;
            using (var server = new HttpStandIn(r =>
                r.Path == "/api/v2/authentication/RequestUserToken" ? Tuple.Create(200, TokenJson("jwt-" + ++issued))
                : r.Authorization == "Bearer jwt-2" ? Tuple.Create(200, "\"ok\"")
                : Tuple.Create(401, "")))
            {
                SystemApiService.Inst.SetApiKey(new ApiKeyModel { Url = server.BaseUrl, Key = "key-2" });
                var access = SystemApiService.Inst.GetAgentAccessModel();

                var result = SystemApiService.Inst.UploadString(access, server.BaseUrl + "/api/v2/heartbeats/CommandExecuted?commandId=7", "");

                Assert.Equal("\"ok\"", result);
                Assert.Equal(2, issued);
                Assert.Equal(2, server.Requests.Count(r => r.Path == "/api/v2/heartbeats/CommandExecuted"));
            }
        }

        [Fact]
        public void FailedCallGivesNullUnlessAskedToThrow()
        {
            using (var server = new HttpStandIn(r =>
                r.Path == "/api/v2/authentication/RequestUserToken" ? Tuple.Create(200, TokenJson("jwt-x"))
                : Tuple.Create(404, "")))
            {
                SystemApiService.Inst.SetApiKey(new ApiKeyModel { Url = server.BaseUrl, Key = "key-3" });
                var access = SystemApiService.Inst.GetAgentAccessModel();

                Assert.Null(SystemApiService.Inst.GetFromApi(access, "/api/v2/device/GetIp"));
                Assert.Throws<System.Net.WebException>(() => SystemApiService.Inst.GetFromApi(access, "/api/v2/device/GetIp", true));
            }
        }

        [Fact]
        public void PasswordFilterQuestionIsAnsweredByTheEnterpriseServer()
        {
            using (var server = new HttpStandIn(r =>
                r.Path == "/api/v2/authentication/RequestUserToken" ? Tuple.Create(200, TokenJson("jwt-pf"))
                : r.Path == "/esPasswordFilter/PasswordFilter" && r.Authorization == "Bearer jwt-pf"
                    ? Tuple.Create(200, r.Body.Contains("\"Password\":\"Long-enough-1\"") ? "true" : "false")
                : Tuple.Create(404, "")))
            {
                SystemApiService.Inst.SetApiKey(new ApiKeyModel { Url = server.BaseUrl, Key = "key-pf" });
                var manager = new ServiceManager();

                Assert.True(manager.PasswordFilter("anna", "Long-enough-1", "DesktopAgent.7"));
                Assert.False(manager.PasswordFilter("anna", "short", "DesktopAgent.7"));
                var asked = JsonConvert.DeserializeObject<PasswordFilterRequestModel>(server.Requests.Last().Body);
                Assert.Equal("anna", asked.Username);
                Assert.Equal("DesktopAgent.7", asked.Key);
            }
        }

        [Fact]
        public void CommonSettingsAreReadFromTheDeviceSettingsThatHoldThem()
        {
            DeviceSettingsHelper.Set(DeviceSettings.Inst, DeviceSettingKeys.DriveMappingEnabled, true);
            DeviceSettingsHelper.Set(DeviceSettings.Inst, DeviceSettingKeys.DriveMappingProvider, new[] { "dav.example.com" });
            var manager = new ServiceManager();

            Assert.Equal("True", manager.GetCommonSettings(CommonSettingKeys.MapDrivesEnabled));
            Assert.Equal(new[] { "dav.example.com" },
                JsonConvert.DeserializeObject<string[]>(manager.GetCommonSettings(CommonSettingKeys.DriveMappingProviderWebDavDomains)));
        }

        [Fact]
        public void RegistryWriteWithTheDefaultKindTakesTheValuesKind()
        {
            WindowsUpdateService.Inst.SetWsusServer(true, "http://wsus.example:8530", null, null);

            Assert.Equal("http://wsus.example:8530", RegistryService.Inst.GetHklmKey(@"SOFTWARE\Policies\Microsoft\Windows\WindowsUpdate", "WUServer"));
        }

        [Fact]
        public void NoAccessWithoutAStoredApiKey()
        {
            Assert.Null(SystemApiService.Inst.GetApiKey());
            Assert.Null(SystemApiService.Inst.GetAgentAccessModel());
        }

        [Fact]
        public void SettingsAreWrittenAndReadBackTyped()
        {
            DeviceSettingsHelper.Set(DeviceSettings.Inst, DeviceSettingKeys.FirstHeartbeat, true);
            Assert.True(DeviceSettingsHelper.Get<bool>(DeviceSettings.Inst, DeviceSettingKeys.FirstHeartbeat));

            DeviceSettingsHelper.Set<string>(DeviceSettings.Inst, DeviceSettingKeys.FirstHeartbeat, null);
            Assert.False(DeviceSettingsHelper.Get<bool>(DeviceSettings.Inst, DeviceSettingKeys.FirstHeartbeat));

            var cache = new { UserName = "anna", Date = new DateTime(2026, 1, 2, 3, 4, 5) };
            DeviceSettingsHelper.Set(DeviceSettings.Inst, DeviceSettingKeys.HeartbeatCache, cache);
            var read = JsonConvert.DeserializeAnonymousType(DeviceSettings.Inst[DeviceSettingKeys.HeartbeatCache], cache);
            Assert.Equal(cache, read);
        }

        [Fact]
        public void EncryptedSettingIsNotStoredAsPlainText()
        {
            SystemApiService.Inst.SetApiKey(new ApiKeyModel { Url = "http://127.0.0.1:9", Key = "secret-key" });

            Assert.Equal("secret-key", SystemApiService.Inst.GetApiKey().Key);
            Assert.DoesNotContain("secret-key", File.ReadAllText(CredentialServiceStandInFile));
        }

        private static string CredentialServiceStandInFile => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "TalleRex", "credentials.json");

        [Fact]
        public void RemoteAppWithoutNameOrLocalFileKeepsNoHashes()
        {
            var folder = "Test-" + Guid.NewGuid().ToString("N");
            var root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TalleRex");
            try
            {
                // An app the portal sends without a name, beside a named one.
                RdpFileService.Inst.ProvisionRemoteApps(new UserRemoteAppsResult { Apps = {
                    new UserRemoteApp { DisplayName = "Mail", RdpFileContent = "full address:s:rds.example.com\r\n", RdpHash = "h1" },
                    new UserRemoteApp { RdpFileContent = "full address:s:rds.example.com\r\n", RdpHash = "h2" } } }, folder);
                Assert.Equal("h1", RdpFileService.Inst.BuildHashRequest(folder).RdpHashes["Mail"]);

                // The user deletes Mail.rdp; the portal, sent its hash, answers without content.
                File.Delete(Path.Combine(root, "RDSIcons", folder, "Mail.rdp"));
                RdpFileService.Inst.ProvisionRemoteApps(new UserRemoteAppsResult { Apps = { new UserRemoteApp { DisplayName = "Mail", RdpHash = "h1" } } }, folder);

                // No hash is sent any more, so the next answer carries Mail in full.
                Assert.Null(RdpFileService.Inst.BuildHashRequest(folder));
            }
            finally
            {
                Directory.Delete(Path.Combine(root, "RDSIcons", folder), true);
                Directory.Delete(Path.Combine(root, "RDSLinks", folder), true);
            }
        }

        [Fact]
        public void TrustedSiteWithPortIsWrittenUnderItsHostsDomain()
        {
            var domain = TrustedSitesService.TrustedSitesRegistryPath + "example.org";
            try
            {
                TrustedSitesService.Inst.AddOrUpdateTrustedSites(new[] { new TrustedSite { Url = "https://portal.example.org:8443/", Zone = TrustedSiteZone.Trusted } });

                Assert.Equal(2, Microsoft.Win32.Registry.CurrentUser.OpenSubKey(domain + "\\\\portal")?.GetValue("https"));
            }
            finally
            {
                Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(domain, false);
            }
        }

        [Fact]
        public void ReturnedCommandIsDispatchedToItsRunner()
        {
            var memory = new MemoryTarget { Layout = "${logger}|${level}|${message}" };
            var config = new LoggingConfiguration();
            config.AddRuleForAllLevels(memory);
            LogManager.Configuration = config;

            var command = new AgentCommand
            {
                Id = 5,
                CommandType = typeof(WriteLogCommand).AssemblyQualifiedName,
                SerializedContent = JsonConvert.SerializeObject(new WriteLogCommand { Source = "Portal", Message = "hello", Type = WriteLogCommandLogType.Warn })
            };
            AgentCommand completed = null;
            Exception failure = null;

            CommandsService.Inst.Execute(command, command, c => completed = c, (c, back, e) => failure = e);

            Assert.Null(failure);
            Assert.Same(command, completed);
            Assert.Contains("Portal|Warn|hello", memory.Logs);
        }

        [Fact]
        public void TwoCredentialChangesForOneUserAreBothReleasedByThePickup()
        {
            var waiters = new[] { "First-1", "Second-2" }.Select(password => new System.Threading.Thread(() =>
                ChangeCredentialsService.Inst.ChangeCredentials(new ChangeCredentialsCommand { UserName = "Anna", Password = password }))
            { IsBackground = true }).ToArray();
            foreach (var waiter in waiters) waiter.Start();
            for (int i = 0; i < 500 && waiters.Any(w => !w.ThreadState.HasFlag(System.Threading.ThreadState.WaitSleepJoin)); i++) System.Threading.Thread.Sleep(10);
            System.Threading.Thread.Sleep(200);

            Assert.NotNull(ChangeCredentialsService.Inst.GetCredentialsForChange("anna"));
            Assert.All(waiters, w => Assert.True(w.Join(TimeSpan.FromSeconds(5))));
        }

        [Fact]
        public void CommandWithoutRunnerIsReportedAsFailed()
        {
            var command = new AgentCommand { Id = 6, CommandType = "Some.Namespace.UnknownCommand, Some.Assembly", SerializedContent = "{}" };
            bool completed = false;
            Exception failure = null;

            CommandsService.Inst.Execute(command, command, c => completed = true, (c, back, e) => failure = e);

            Assert.False(completed);
            Assert.Contains("does not have a runner", failure.Message);
        }
    }
}
