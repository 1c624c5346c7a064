using System;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.CoreEsToServerProxy.Proxy;
using Xunit;

namespace TalleRex.Clients.Tests
{
    /// <summary>
    /// TalleRex.CoreEsToServerProxy: the enterprise server's proxies of the server agent on a managed server.
    /// </summary>
    public class ServerAgentProxyTests
    {
        [Fact]
        public void DnsServer_sends_zone_calls_on_the_agent_routes_and_reads_the_answers()
        {
            using var agent = new HttpStandIn(r => r.Path switch
            {
                "/DNSServer/AddPrimaryZone" => (204, null),
                "/DNSServer/ZoneExists/my%20zone.com/" => (200, "true"),
                "/DNSServer/GetZoneRecords/my%20zone.com/" => (200, "[{\"RecordName\":\"www\",\"RecordData\":\"10.0.0.1\",\"MxPriority\":5}]"),
                _ => (404, null)
            });
            var dns = ServiceProxy.New<DNSServer>(new ServerConfiguration(agent.Url, "agent-secret"));

            dns.AddPrimaryZone("my zone.com", new[] { "ns2.example.net" }, new[] { "ns3.example.net" });
            var exists = dns.ZoneExists("my zone.com");
            var records = dns.GetZoneRecords("my zone.com");

            Assert.Equal(new[] { "POST", "GET", "GET" }, agent.Requests.Select(r => r.Method));
            var body = JObject.Parse(agent.Requests[0].Body);
            Assert.Equal("my zone.com", (string)body["zoneName"]);
            Assert.Equal("ns2.example.net", (string)body["secondaryServers"][0]);
            Assert.Equal("ns3.example.net", (string)body["notifyServers"][0]);
            Assert.Equal("Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(":agent-secret")), agent.Requests[0].Authorization);
            Assert.True(exists);
            var record = Assert.Single(records);
            Assert.Equal("www", record.RecordName);
            Assert.Equal("10.0.0.1", record.RecordData);
            Assert.Equal(5, record.MxPriority);
        }

        [Fact]
        public void Agent_failure_and_a_slash_in_a_route_value_become_exceptions()
        {
            using var agent = new HttpStandIn(r => (500, "{\"Message\":\"Zone store is locked\"}"));
            var dns = ServiceProxy.New<DNSServer>(new ServerConfiguration(agent.Url, "agent-secret"));

            var failure = Assert.Throws<Exception>(() => dns.ZoneExists("example.com"));
            Assert.Equal("Zone store is locked", failure.Message);

            // A value with a slash would change the route: it is refused before any request.
            var refused = Assert.Throws<Exception>(() => dns.GetZoneRecords("example.com/x"));
            Assert.Contains("contains slash", refused.Message);
            Assert.Single(agent.Requests);
        }
        [Fact]
        public void Operating_system_reads_log_pages_by_GET_and_patches_file_times()
        {
            using var agent = new HttpStandIn(r => r.Path switch
            {
                "/OperatingSystem/GetLogEntriesPaged/Application/40/20/" => (200, "{}"),
                "/OperatingSystem/ChangeFileAttributes" => (204, null),
                "/OperatingSystem/ClearLog/Security/" => (500, "{\"Message\":\"Access is denied\"}"),
                _ => (404, null)
            });
            var os = ServiceProxy.New<TalleRex.CoreEsToServerProxy.Proxy.OperatingSystem>(new ServerConfiguration(agent.Url, "agent-secret"));

            Assert.NotNull(os.GetLogEntriesPaged("Application", 40, 20));
            os.ChangeFileAttributes(@"C:\HostingSpaces\a.txt", new DateTime(2024, 1, 2, 3, 4, 5, DateTimeKind.Utc), new DateTime(2024, 2, 3, 4, 5, 6, DateTimeKind.Utc));
            var failure = Assert.Throws<Exception>(() => os.ClearLog("Security"));

            Assert.Equal(new[] { "GET", "PATCH", "GET" }, agent.Requests.Select(r => r.Method));
            var body = JObject.Parse(agent.Requests[1].Body);
            Assert.Equal(@"C:\HostingSpaces\a.txt", (string)body["path"]);
            Assert.Equal(new DateTime(2024, 2, 3, 4, 5, 6, DateTimeKind.Utc), ((DateTime)body["changedTime"]).ToUniversalTime());
            Assert.Equal("Access is denied", failure.Message);
        }
            [Fact]
        public void Service_provider_reads_install_state_installed_providers_and_the_latest_version()
        {
            using var agent = new HttpStandIn(r => r.Path switch
            {
                "/ServiceProvider/IsInstalled" => (200, "\" True \""),
                "/ServiceProvider/AllInstalled" => (200, "[{\"Name\":\"TalleRex.Providers.DNS\",\"Version\":\"2.0.1\"}]"),
                "/ServiceProvider/LatestVersion/None/" => (200, "{\"BuildDate\":\"2026-03-04T00:00:00\",\"ServerType\":4}"),
                "/ServiceProvider/UpgradeServer/None/" => (500, "{\"Message\":\"Feed unreachable\"}"),
                _ => (404, null)
            });
            var provider = ServiceProxy.New<ServiceProvider>(new ServerConfiguration(agent.Url, "agent-secret"));

            Assert.True(provider.IsInstalled());
            var installed = Assert.Single(provider.AllInstalled());
            var latest = provider.LatestVersion();
            var failure = Assert.Throws<Exception>(() => provider.UpgradeServer());

            Assert.Equal("TalleRex.Providers.DNS", installed.Name);
            Assert.Equal("2.0.1", installed.Version);
            Assert.Equal(new DateTime(2026, 3, 4), latest.BuildDate);
            Assert.Equal(TalleRex.Core.Common.Providers.Base.OS.ServerTypes.Server, latest.ServerType);
            Assert.Equal("Feed unreachable", failure.Message);
            Assert.All(agent.Requests, r => Assert.Equal("GET", r.Method));
        }
    
        [Fact]
        public void Remote_desktop_reads_sessions_posts_servers_as_a_bare_array_and_choco_packages_by_hostname()
        {
            using var agent = new HttpStandIn(r => r.Path switch
            {
                "/RemoteDesktopServices/GetRdsUserSessions/Sales%20apps/" => (200, "[{\"UserName\":\"ann\",\"HostServer\":\"rdsh1\",\"IsVip\":true}]"),
                "/RemoteDesktopServices/AddRdsServersToDeployment" => (200, "\"True\""),
                "/RemoteDesktopServices/InstallChocoPackageOnServer" => (500, "{\"Message\":\"choco not found\"}"),
                _ => (404, null)
            });
            var rds = ServiceProxy.New<RemoteDesktopServices>(new ServerConfiguration(agent.Url, "agent-secret"));

            var session = Assert.Single(rds.GetRdsUserSessions("Sales apps"));
            Assert.True(rds.AddRdsServersToDeployment(new[] { new TalleRex.Providers.Base.RemoteDesktopServices.RdsServer { FqdName = "rdsh1.corp.local" } }));
            var failure = Assert.Throws<Exception>(() => rds.InstallChocoPackageOnServer("rdsh1",
                new TalleRex.EnterpriseServer.Base.RDS.Chocolatey.ChocoPackage { Name = "7zip", Version = "24.8" }));

            Assert.Equal("ann", session.UserName);
            Assert.True(session.IsVip);
            Assert.Equal("rdsh1.corp.local", (string)JArray.Parse(agent.Requests[1].Body)[0]["FqdName"]);
            var choco = JObject.Parse(agent.Requests[2].Body);
            Assert.Equal("rdsh1", (string)choco["hostname"]);
            Assert.Equal("7zip", (string)choco["package"]["Name"]);
            Assert.Equal("choco not found", failure.Message);
        }

        [Fact]
        public void HyperV_changes_state_on_the_route_and_body_and_reads_the_shutdown_code()
        {
            using var agent = new HttpStandIn(r => r.Path switch
            {
                "/VirtualizationServer2016/ChangeVirtualMachineState/vm-1/Start/" => (200, "{\"Job\":{\"Id\":\"job-7\"},\"ReturnValue\":4096}"),
                "/VirtualizationServer2016/ShutDownVirtualMachine" => (200, "\"32775\""),
                _ => (404, null)
            });
            var hyperV = ServiceProxy.New<VirtualizationServer2016>(new ServerConfiguration(agent.Url, "agent-secret"));

            var job = hyperV.ChangeVirtualMachineState("vm-1", TalleRex.Providers.Virtualization.VirtualMachineRequestedState.Start);
            var code = hyperV.ShutDownVirtualMachine("vm-1", true, "maintenance");

            Assert.Equal(new[] { "PATCH", "POST" }, agent.Requests.Select(r => r.Method));
            Assert.Equal("vm-1", (string)JObject.Parse(agent.Requests[0].Body)["vmId"]);
            Assert.Equal("job-7", job.Job.Id);
            Assert.Equal(4096, (int)job.ReturnValue);
            var shutdown = JObject.Parse(agent.Requests[1].Body);
            Assert.True((bool)shutdown["force"]);
            Assert.Equal("maintenance", (string)shutdown["reason"]);
            Assert.Equal(32775, (int)code);
        }

        [Fact]
        public void Web_server_reads_the_host_platform_and_server_as_numbers_and_posts_directory_copies()
        {
            using var agent = new HttpStandIn(r => r.Path switch
            {
                "/WebServer/HostPlatform" => (200, "\"2\""),
                "/WebServer/HostServer" => (200, "\"7\""),
                "/WebServer/CopySiteDirectory" => (500, "{\"Message\":\"Source folder missing\"}"),
                _ => (404, null)
            });
            var web = ServiceProxy.New<WebServer>(new ServerConfiguration(agent.Url, "agent-secret"));

            Assert.Equal(TalleRex.Core.Platforms.Unix, web.HostPlatform());
            Assert.Equal(TalleRex.Core.HttpServers.Nginx, web.HostServer());
            var failure = Assert.Throws<Exception>(() => web.CopySiteDirectory("/var/www/a", "/var/www/b"));

            var copy = JObject.Parse(agent.Requests[2].Body);
            Assert.Equal("/var/www/a", (string)copy["source"]);
            Assert.Equal("/var/www/b", (string)copy["dest"]);
            Assert.Equal("Source folder missing", failure.Message);
        }
    }
}
