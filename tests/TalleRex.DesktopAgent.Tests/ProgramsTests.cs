using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TalleRex.Desktop.Agent.Common.Model;
using TalleRex.Desktop.Agent.Common.Service.Services;
using TalleRex.Desktop.Agent.Common.Service.Setting;
using TalleRex.Desktop.Agent.Common.User.Setting;
using TalleRex.Desktop.Agent.Configuration;
using TalleRex.Desktop.Agent.Configuration.Helpers;
using TalleRex.Desktop.Agent.Configuration.Properties;
using Xunit;

namespace TalleRex.DesktopAgent.Tests
{
    /// <summary>
    /// The agent's programs: the configuration form and the migrator's splash (under an X display: the one DISPLAY names, or an Xvfb the
    /// test starts, which stops when the test process ends) and the Windows Update program's report to its callback.
    /// Under Mono only the first thread that runs a message loop gets a working WindowsFormsSynchronizationContext,
    /// so the configuration form (whose handlers await) runs before the migrator's splash thread.
    /// </summary>
    [TestCaseOrderer("TalleRex.DesktopAgent.Tests.ByName", "TalleRex.DesktopAgent.Tests")]
    public class ProgramsTests : IDisposable
    {
        public ProgramsTests()
        {
            DeviceSettingsHelper.SetCredentials(DeviceSettings.Inst, DeviceSettingKeys.ApiKey, null);
            AuthenticationService.Inst.ResetToken();
        }

        public void Dispose()
        {
            DeviceSettingsHelper.SetCredentials(DeviceSettings.Inst, DeviceSettingKeys.ApiKey, null);
            TalleRex.Desktop.Agent.Common.Services.CredentialService.Inst.Delete("SyteraMapDriveClient", CredentialTypeModel.Generic);
            AuthenticationService.Inst.ResetToken();
        }

        private static void EnsureDisplay()
        {
            if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
                return;
            var display = Enumerable.Range(90, 10).First(n => !File.Exists($"/tmp/.X{n}-lock"));
            // The shell stops the Xvfb once this test process is gone. -noreset: a server that resets when its last client
            // leaves refuses the connections made during the reset, and WinForms opens its display only once.
            var pid = Process.GetCurrentProcess().Id;
            Process.Start(new ProcessStartInfo("/bin/sh",
                $"-c \"Xvfb :{display} -screen 0 800x600x24 -nolisten tcp -noreset & x=$!; while kill -0 {pid} 2>/dev/null; do sleep 1; done; kill $x\"")
                { UseShellExecute = false });
            var deadline = DateTime.UtcNow.AddSeconds(10);
            while (!File.Exists($"/tmp/.X11-unix/X{display}") && DateTime.UtcNow < deadline)
                System.Threading.Thread.Sleep(100);
            System.Threading.Thread.Sleep(500);
            Environment.SetEnvironmentVariable("DISPLAY", $":{display}");
        }

        [Fact]
        public void ConfigurationFormShowsWhatTheRunningServiceReports()
        {
            var token = JsonConvert.SerializeObject(new { Token = "jwt-cf", ValidFrom = DateTime.UtcNow, Expiration = DateTime.UtcNow.AddHours(1) });
            // The heartbeat hands the service the organization's settings: 50 MB uploads.
            var heartbeat = JsonConvert.SerializeObject(new { CommandsToExecute = new[] { new { Id = 36, CommandType = "OrganizationDeviceSettingsChangedCommand",
                SerializedContent = JsonConvert.SerializeObject(new { Settings = new { MaxUploadSize = 50, DriveMappingEnabled = true } }) } } });
            using (var server = new HttpStandIn(r =>
                r.Path == "/api/v2/authentication/RequestUserToken" ? Tuple.Create(200, token)
                : r.Path == "/api/v2/setting/GetOrgDeviceSettings" ? Tuple.Create(200, "{\"DriveMappingEnabled\":true}")
                : r.Path == "/api/v2/heartbeats/Heartbeat" ? Tuple.Create(200, heartbeat)
                : r.Path == "/api/v2/heartbeats/CommandExecuted" ? Tuple.Create(200, "")
                : Tuple.Create(404, "")))
            {
                SystemApiService.Inst.SetApiKey(new ApiKeyModel { Url = server.BaseUrl, Key = "key-cf" });
                EnsureDisplay();
                var service = new TalleRex.Desktop.Agent.Service.AgentService();
                service.StartAgent();
                try
                {
                    var applied = DateTime.UtcNow.AddSeconds(60);
                    while (!server.Requests.Any(r => r.Path == "/api/v2/heartbeats/CommandExecuted") && DateTime.UtcNow < applied)
                        System.Threading.Thread.Sleep(100);
                    // As Program.Main does: the form runs its own message loop on an STA thread.
                    ConfigurationForm form = null;
                    var shown = new System.Threading.ManualResetEventSlim();
                    var ui = new System.Threading.Thread(() =>
                    {
                        form = new ConfigurationForm();
                        form.Shown += (s, e) => shown.Set();
                        Application.Run(form);
                    });
                    ui.SetApartmentState(System.Threading.ApartmentState.STA);
                    ui.IsBackground = true;
                    ui.Start();
                    Assert.True(shown.Wait(TimeSpan.FromSeconds(30)));

                    Func<string, Control> find = name => (Control)form.Invoke(new Func<Control>(() => form.Controls.Find(name, true).Single()));
                    Func<Control, string> text = control => (string)form.Invoke(new Func<string>(() => control.Text));
                    var status = find("lblStatus");
                    var deadline = DateTime.UtcNow.AddSeconds(60);
                    while (text(status) != Resources.ConnectedStatusText && DateTime.UtcNow < deadline)
                        System.Threading.Thread.Sleep(100);

                    Assert.Equal(Resources.ConnectedStatusText, text(status));
                    // The organization maps drives, so the reconnect button is offered.
                    var reconnect = find("btnReconnect");
                    Assert.True((bool)form.Invoke(new Func<bool>(() => reconnect.Visible)));
                    Assert.Equal("Sytera Autopilot", (string)form.Invoke(new Func<string>(() => form.Text)));
                    // The upload limit the service wrote shows in its megabytes and is saved back unchanged.
                    Assert.Equal("50", text(find("txtUploadSize")));
                    form.Invoke(new Action(((Button)find("btnSaveUploadSize")).PerformClick));
                    Assert.Equal(50000000, TalleRex.Desktop.Agent.Common.Services.RegistryService.Inst.GetHklmKey(Resources.FileSizeRegistryPath, Resources.FileSizeRegistryName));

                    form.Invoke(new Action(form.Close));
                    Assert.True(ui.Join(TimeSpan.FromSeconds(10)));
                }
                finally
                {
                    service.StopAgent();
                    typeof(HeartbeatService).GetField("_stoped", BindingFlags.NonPublic | BindingFlags.Instance)
                        .SetValue(HeartbeatService.Inst, false);
                }
            }
        }

        [Fact]
        public void MigrationSplashRefusesTheUsersCloseUntilTheMigratorEndsIt()
        {
            EnsureDisplay();
            var program = Type.GetType("TalleRex.Desktop.Agent.UserMigrator.Program, TalleRex.Desktop.Agent.UserMigrator");
            Func<string, object> field = name => program.GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Action<string> call = name => program.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);

            call("ShowSplashScreen");
            var splash = (Form)field("_splashForm");
            var uiThread = (System.Threading.Thread)field("_uiThread");
            Assert.True((bool)splash.Invoke(new Func<bool>(() => splash.Visible)));

            splash.Invoke(new Action(splash.Close));
            Assert.True((bool)splash.Invoke(new Func<bool>(() => splash.Visible)));

            call("TryCloseSplash");
            Assert.False(uiThread.IsAlive);
        }

        [Fact]
        public void ServiceStartsTheUserSessionProgramBesideItself()
        {
            SystemProcessService.Inst.InvokeInUserScope("SetMigrationCredentials", "anna:pa:ss");

            Assert.Equal("pa:ss", UserSettingsHelper.GetCredentials(UserSettings.Inst, UserSettingKeys.MigrationCredentials).Password);
            UserSettingsHelper.SetCredentials(UserSettings.Inst, UserSettingKeys.MigrationCredentials, null);
        }

        [Fact]
        public void UploadSizeMustBeWholeMegabytesWithinTheLimit()
        {
            Assert.True(FormDataValidator.IsUploadSizeValid("100", out _));
            Assert.False(FormDataValidator.IsUploadSizeValid("-5", out var signed));
            Assert.Equal("Invalid file size", signed);
            Assert.False(FormDataValidator.IsUploadSizeValid("4096", out var tooBig));
            Assert.Equal("Max size 4095 MB", tooBig);
        }

        [Fact]
        public void WindowsUpdateProgramReportsTheCommandToItsCallback()
        {
            using (var server = new HttpStandIn(r => Tuple.Create(200, "")))
            {
                SystemApiService.Inst.SetApiKey(new ApiKeyModel { Url = server.BaseUrl, Key = "key-wu" });
                TalleRex.Desktop.Agent.Common.Services.CredentialService.Inst.Save("SyteraMapDriveClient", CredentialTypeModel.Generic, new CredentialModel("anna@example.com", "pw"));
                var main = Type.GetType("TalleRex.Desktop.Agent.WindowsUpdate.Program, TalleRex.Desktop.Agent.WindowsUpdate")
                    .GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);

                // The password is not among the arguments: the program reads it from the credential store.
                main.Invoke(null, new object[] { new[] { "42", "anna@example.com", server.BaseUrl + "/api/device/commandexecuted" } });

                var report = JObject.Parse(server.Requests.Single(r => r.Path == "/api/device/commandexecuted").Body);
                Assert.Equal(42, (int)report["CommandId"]);
                Assert.Equal("anna@example.com", (string)report["Login"]);
                Assert.Equal("pw", (string)report["Password"]);
                Assert.Equal("key-wu", (string)report["ApiKey"]);
                Assert.Equal(GuidService.Inst.GetDeviceGuid(), report["DeviceGuid"].ToObject<Guid>());
            }
        }
    }

    public class ByName : Xunit.Sdk.ITestCaseOrderer
    {
        public System.Collections.Generic.IEnumerable<TTestCase> OrderTestCases<TTestCase>(System.Collections.Generic.IEnumerable<TTestCase> testCases)
            where TTestCase : Xunit.Abstractions.ITestCase =>
            testCases.OrderBy(t => t.TestMethod.Method.Name, StringComparer.Ordinal);
    }
}
