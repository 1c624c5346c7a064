using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Web.Http;
using TalleRex.Base.BaseProxy.Configuration;
using TalleRex.Core;
using TalleRex.Core.Web;
using TalleRex.Providers;
using TalleRex.Providers.HeliconZoo;
using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces;
using Xunit;
using IRemoteServerProxyConfiguration = TalleRex.Base.BaseProxy.Configuration.IRemoteServerProxyConfiguration;
using ServiceProxy = TalleRex.Base.BaseProxy.Base.ServiceProxy;
using Proxy = TalleRex.CoreEsToServerProxy.Proxy;

namespace TalleRex.ServerAgent.Tests
{
    /// <summary>A Helicon Zoo provider that records the engines the agent hands it.</summary>
    public class RecordingZooProvider : HostingServiceProviderBase, IHeliconZooServer
    {
        public static readonly List<string> Calls = new List<string>();

        public override bool IsInstalled() { return true; }
        public HeliconZooEngine[] GetEngines() { return new HeliconZooEngine[0]; }
        public void SetEngines(HeliconZooEngine[] userEngines) { }
        public bool IsEnginesEnabled() { return true; }
        public void SwithEnginesEnabled(bool enabled) { }
        public string[] GetEnabledEnginesForSite(string siteId) { return new string[0]; }
        public void SetEnabledEnginesForSite(string siteId, string[] engineNames) { Calls.Add(siteId + ": " + string.Join(",", engineNames)); }
        public bool IsWebCosoleEnabled() { return false; }
        public void SetWebCosoleEnabled(bool enabled) { }
    }

    /// <summary>The storage provider of the migrations' type name, its share of a folder recorded instead of run.</summary>
    public class RecordingStorageSpace : TalleRex.Providers.StorageSpaces.Windows2019
    {
        public static readonly List<string> Calls = new List<string>();

        public override StorageSpaceFolderShare ShareFolder(string fileServer, string fullPath, string shareName, SharePermission[] accounts)
        {
            foreach (var a in accounts)
                Calls.Add(fileServer + " " + fullPath + " " + shareName + ": " + a.Name + (a.Full ? " full" : ""));
            return new StorageSpaceFolderShare { Name = shareName, Path = fullPath };
        }
    }

    /// <summary>
    /// The enterprise server's client (TalleRex.CoreEsToServerProxy) against the agent's routes, in the forms each sends: the agent errors
    /// come back with their own message, as the web.config's customErrors Off lets them.
    /// </summary>
    [Collection("TalleRex.Core.Settings")]
    public class ClientRouteTests : IDisposable
    {
        private class Configuration : IRemoteServerProxyConfiguration
        {
            public string Username => null;
            public string Password => "agent-password";
            public TimeSpan Timeout => TimeSpan.FromSeconds(30);
            public string ServerUrl => "http://localhost/";
            public RemoteServerSettings ServerSettings { get; } = new RemoteServerSettings();
            public ServiceProviderSettings ProviderSettings { get; } = new ServiceProviderSettings();
            public ServiceProviderSettingsSoapHeader Settings => ServerProxyConfigurator.Settings(this);
            public void Configure(ServiceProxy proxy) { ServerProxyConfigurator.Configure(proxy); }
        }

        private const string Unknown = "No.Such.Provider, Nowhere";
        private readonly HttpServer server;

        public ClientRouteTests()
        {
            Settings.Current = new TalleRexSection();
            Settings.Security.Password = "agent-password";
            Assert.NotNull(typeof(TalleRex.Providers.OS.WebServices.OperatingSystemController).Assembly);
            var config = new HttpConfiguration { IncludeErrorDetailPolicy = IncludeErrorDetailPolicy.Always };
            WebApiSetup.Register(config);
            config.EnsureInitialized();
            server = new HttpServer(config);
            RecordingZooProvider.Calls.Clear();
            RecordingStorageSpace.Calls.Clear();
        }

        public void Dispose() { server.Dispose(); }

        private T Proxy<T>(string providerType) where T : ServiceProxy
        {
            var configuration = new Configuration();
            configuration.ProviderSettings.ProviderName = "Named";
            configuration.ProviderSettings.ProviderType = providerType;
            var proxy = ServiceProxy.New<T>(configuration);
            proxy.ExternalHttpClient = new HttpClient(server);
            return proxy;
        }

        private static string ErrorOf(Action call) { return Assert.ThrowsAny<Exception>(call).Message; }

        [Theory]
        [InlineData("TalleRex.Providers.Virtualization.HyperV.HyperV2019, TalleRex.Providers.Virtualization.HyperV")]
        [InlineData("TalleRex.Providers.StorageSpaces.Windows2019, TalleRex.Providers.StorageSpaces.Windows")]
        public void ProvidersOfTheTypeNamesTheMigrationsStoreAreCreatedAndStopAtPowerShell(string type)
        {
            var error = type.Contains("HyperV")
                ? ErrorOf(() => Proxy<Proxy.VirtualizationServer2016>(type).GetVirtualMachines())
                : ErrorOf(() => Proxy<Proxy.StorageSpaceServices>(type).FileOrDirectoryExist("fs1", @"D:\Spaces\org1"));

            Assert.DoesNotContain("Can not create", error);
            Assert.DoesNotContain("cast", error);
            Assert.DoesNotContain("resource", error);
        }

        [Fact]
        public void AnAgentErrorReachesTheCallerWithItsMessage()
        {
            var error = ErrorOf(() => Proxy<Proxy.Organizations>(Unknown).DeleteOrganization("org1"));

            Assert.Equal("Can not create 'Named' provider instance with '" + Unknown + "' type", error);
        }

        [Fact]
        public void CallsReachTheRoutesTheAgentServesAndItsServiceBindsTheirBodies()
        {
            var file = Path.GetTempFileName();
            Proxy<Proxy.OperatingSystem>(typeof(TalleRex.Providers.OS.Unix).AssemblyQualifiedName).ChangeFileAttributes(file, new DateTime(2020, 1, 2), new DateTime(2021, 3, 4));
            Assert.Equal(new DateTime(2021, 3, 4), File.GetLastWriteTime(file));
            File.Delete(file);

            Proxy<Proxy.HeliconZoo>(typeof(RecordingZooProvider).AssemblyQualifiedName).SetEnabledEnginesForSite("site1", new[] { "python", "node" });
            Assert.Equal(new[] { "site1: python,node" }, RecordingZooProvider.Calls);

            var calls = new Action[]
            {
                () => Proxy<Proxy.ExchangeServer>(Unknown).GetPublicFolderSize("org1", "folder1"),
                () => Proxy<Proxy.StorageSpaceServices>(Unknown).FileOrDirectoryExist("fs1", "D:\\a"),
                () => Proxy<Proxy.VirtualizationServer2016>(Unknown).SwitchExists("switch1"),
                () => Proxy<Proxy.VirtualizationServer2016>(Unknown).GetSwitches(),
                () => Proxy<Proxy.ServerInfo>(Unknown).UpgradeServerTo1p1(null, "secret")
            };
            foreach (var call in calls)
                Assert.Matches("^(Can not create|Mockup)", ErrorOf(call));
        }

        [Fact]
        public void AShareForAccountNamesReachesTheStorageProviderWithShareAccessForEach()
        {
            var share = Proxy<Proxy.StorageSpaceServices>(typeof(RecordingStorageSpace).AssemblyQualifiedName)
                .ShareFolderForAccounts("fs1", @"D:\Spaces\org1\Docs", "org1-Docs$", new[] { @"org1\anna", @"org1\bob" });

            Assert.Equal("org1-Docs$", share.Name);
            Assert.Equal(new[] { @"fs1 D:\Spaces\org1\Docs org1-Docs$: org1\anna full", @"fs1 D:\Spaces\org1\Docs org1-Docs$: org1\bob full" },
                RecordingStorageSpace.Calls);
        }

        [Fact]
        public void ServerInfoAnswersTheCallsTheClientPosts()
        {
            var info = Proxy<Proxy.ServerInfo>(null);

            Assert.Equal(new byte[] { 1, 2, 3 }, info.EchoBytes(new byte[] { 1, 2, 3 }));
            info.ResetEncryptionKey();
            info.ResetServerConnectionInfos(true);
        }
    }
}
