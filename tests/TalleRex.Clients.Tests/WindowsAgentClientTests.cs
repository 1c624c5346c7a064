using System;
using Newtonsoft.Json.Linq;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.EnterpriseServer.Client;
using Xunit;

namespace TalleRex.Clients.Tests
{
    /// <summary>TalleRex.EnterpriseServer.Client's esWindowsAgent calls whose bodies are built as named types rather than anonymous objects.</summary>
    public class WindowsAgentClientTests
    {
        [Fact]
        public void Screen_connect_frame_is_asked_for_under_the_servers_parameter_names()
        {
            using var es = new HttpStandIn(r => (200, "\"https://support.example/frame?s=1\""));
            var agent = ServiceProxy.New<esWindowsAgent>(new ServerConfiguration(es.Url, "es-secret"));
            var device = Guid.NewGuid();

            var url = agent.GetScreenConnectFrameUrl(12, device, "sc-1", "10.0.0.5", "ann");

            Assert.Equal("https://support.example/frame?s=1", url);
            var request = Assert.Single(es.Requests);
            Assert.Equal("/esWindowsAgent/GetScreenConnectFrameUrl", request.Path);
            var body = JObject.Parse(request.Body);
            Assert.Equal(12, (int)body["deviceId"]);
            Assert.Equal(device, (Guid)body["deviceGuid"]);
            Assert.Equal("sc-1", (string)body["screenConnectId"]);
            Assert.Equal("10.0.0.5", (string)body["clientIp"]);
            Assert.Equal("ann", (string)body["userName"]);
        }

        [Fact]
        public void Renaming_a_device_posts_its_id_and_name_and_fails_with_the_server()
        {
            using var es = new HttpStandIn(r => (500, "{\"Message\":\"Device not found\"}"));
            var agent = ServiceProxy.New<esWindowsAgent>(new ServerConfiguration(es.Url, "es-secret"));

            var failure = Assert.ThrowsAny<Exception>(() => agent.RenameDevice(12, "pc-ann"));

            Assert.Equal("Device not found", failure.Message);
            var body = JObject.Parse(Assert.Single(es.Requests).Body);
            Assert.Equal(12, (int)body["deviceId"]);
            Assert.Equal("pc-ann", (string)body["name"]);
        }
    }
}
