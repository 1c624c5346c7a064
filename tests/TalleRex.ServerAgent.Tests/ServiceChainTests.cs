using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Configuration;
using TalleRex.Core;
using TalleRex.Core.Web;
using TalleRex.Providers;
using TalleRex.Providers.OCS;
using Xunit;
using IRemoteServerProxyConfiguration = TalleRex.Base.BaseProxy.Configuration.IRemoteServerProxyConfiguration;
using ServiceProxy = TalleRex.Base.BaseProxy.Base.ServiceProxy;
using EdgeProxy = TalleRex.CoreEsToServerProxy.Proxy.OCSEdgeServer;

namespace TalleRex.ServerAgent.Tests
{
    /// <summary>The provider a call names in its settings; records what the agent hands it.</summary>
    public class RecordingEdgeProvider : HostingServiceProviderBase, IOCSEdgeServer
    {
        public static readonly List<string> Calls = new List<string>();

        public override bool IsInstalled() { return true; }

        public void AddDomain(string domainName) { Calls.Add(ProviderSettings["EdgePool"] + " add " + domainName); }

        public void DeleteDomain(string domainName) { Calls.Add(ProviderSettings["EdgePool"] + " delete " + domainName); }
    }

    /// <summary>TalleRex.Providers.MicrosoftOnline's Microsoft 365 provider, its SyncUserOffice and mailbox list recorded instead of sent to Graph and Exchange Online (internal: xunit does not scan its inherited members).</summary>
    internal class RecordingMicrosoftOnline : TalleRex.Providers.MicrosoftOnline.MicrosoftOnlineServices, TalleRex.Providers.MicrosoftOnlineServices.IMicrosoftOnlineServices, TalleRex.Providers.ExchangeOnlineServices.IExchangeOnlineServer
    {
        public static readonly List<string> Calls = new List<string>();

        void TalleRex.Providers.MicrosoftOnlineServices.IMicrosoftOnlineServices.SyncUserOffice(TalleRex.Providers.HostedSolution.OrganizationO365Settings settings, string userPrincipalName, string azureObjectId, string office)
        {
            Calls.Add(settings?.TenantId + " " + userPrincipalName + " " + azureObjectId + " " + office);
        }

        List<TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxTableItem> TalleRex.Providers.ExchangeOnlineServices.IExchangeOnlineServer.GetExchangeOnlineMailBoxes(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string userPrincipalName)
        {
            Calls.Add(credentials?.TenantPrincipalName + " " + userPrincipalName);
            return new List<TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxTableItem>();
        }
    }

    /// <summary>
    /// Exchange Online's runspace pool with the remote shell replaced (no Windows PowerShell runs here): each script is
    /// kept with the sign-in it would run under, and answers nothing.
    /// </summary>
    internal class RecordingRunspacePool : TalleRex.Providers.MicrosoftOnline.ExchangeOnlines.EoRunspacePool
    {
        public readonly List<string> Ran = new List<string>();

        public override List<System.Management.Automation.PSObject> ExecuteShellCommandsWithCatchErrors(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, List<string> scripts)
        {
            Ran.Add(credentials.UserName + " " + credentials.Password + " " + credentials.TenantPrincipalName + ": " + string.Join("; ", scripts));
            return new List<System.Management.Automation.PSObject>();
        }
    }

    [Collection("TalleRex.Core.Settings")]
    public class ServiceChainTests : IDisposable
    {
        /// <summary>Gives every answer a body, as an answer read from the network has (an in-memory 204 has none).</summary>
        private class NetworkLikeHandler : DelegatingHandler
        {
            public NetworkLikeHandler(HttpMessageHandler inner) : base(inner) { }

            protected override async System.Threading.Tasks.Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, System.Threading.CancellationToken cancellationToken)
            {
                var response = await base.SendAsync(request, cancellationToken);
                if (response.Content == null)
                    response.Content = new ByteArrayContent(new byte[0]);
                return response;
            }
        }

        private class Configuration : IRemoteServerProxyConfiguration
        {
            public string Username => null;
            public string Password { get; set; }
            public TimeSpan Timeout => TimeSpan.FromSeconds(30);
            public string ServerUrl => "http://localhost/";
            public RemoteServerSettings ServerSettings { get; } = new RemoteServerSettings();
            public ServiceProviderSettings ProviderSettings { get; } = new ServiceProviderSettings();
            public ServiceProviderSettingsSoapHeader Settings => ServerProxyConfigurator.Settings(this);
            public void Configure(ServiceProxy proxy) { ServerProxyConfigurator.Configure(proxy); }
        }

        private readonly HttpServer server;

        public ServiceChainTests()
        {
            Settings.Current = new TalleRexSection();
            Settings.Security.Password = "agent-password";
            // ASP.NET loads every assembly of bin/; here the agent's controllers are loaded by naming one.
            Assert.NotNull(typeof(TalleRex.Providers.OCS.WebServices.OCSEdgeServerController).Assembly);
            var config = new HttpConfiguration();
            WebApiSetup.Register(config);
            config.EnsureInitialized();
            server = new HttpServer(config);
            RecordingEdgeProvider.Calls.Clear();
        }

        public void Dispose()
        {
            server.Dispose();
            // A test that puts a recording runspace pool in place leaves it unset again, as it found it.
            typeof(TalleRex.Providers.MicrosoftOnline.ExchangeOnlines.EoRunspacePool).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        }

        private EdgeProxy Proxy(string password, string providerType)
        {
            return Proxy<EdgeProxy>(password, providerType);
        }

        private T Proxy<T>(string password, string providerType, params string[] settings) where T : ServiceProxy, new()
        {
            var configuration = new Configuration { Password = password };
            configuration.ProviderSettings.ProviderName = "Edge";
            configuration.ProviderSettings.ProviderType = providerType;
            configuration.ProviderSettings["EdgePool"] = "pool1";
            foreach (var setting in settings)
                configuration.ProviderSettings[setting.Split('=')[0]] = setting.Split('=')[1];
            var proxy = ServiceProxy.New<T>(configuration);
            proxy.ExternalHttpClient = new HttpClient(new NetworkLikeHandler(server));
            return proxy;
        }

        [Fact]
        public void EnterpriseServerProxyReachesTheProviderNamedInItsSettings()
        {
            Proxy("agent-password", typeof(RecordingEdgeProvider).AssemblyQualifiedName).AddDomain("contoso.test");
            Proxy("agent-password", typeof(RecordingEdgeProvider).AssemblyQualifiedName).DeleteDomain("contoso.test");

            Assert.Equal(new[] { "pool1 add contoso.test", "pool1 delete contoso.test" }, RecordingEdgeProvider.Calls);
        }

        [Fact]
        public void SyncUserOfficeReachesTheProviderWithItsSettings()
        {
            RecordingMicrosoftOnline.Calls.Clear();
            var tenant = Guid.NewGuid();

            Proxy<TalleRex.CoreEsToServerProxy.Proxy.MicrosoftOnlineServices>("agent-password", typeof(RecordingMicrosoftOnline).AssemblyQualifiedName)
                .SyncUserOffice(new TalleRex.Providers.Base.HostedSolution.OrganizationO365Settings { TenantId = tenant }, "anna@contoso.test", "object-1", "Room 4");

            Assert.Equal(new[] { tenant + " anna@contoso.test object-1 Room 4" }, RecordingMicrosoftOnline.Calls);
        }

        [Fact]
        public void GetExchangeOnlineMailBoxesReachesTheProviderWithTheUser()
        {
            RecordingMicrosoftOnline.Calls.Clear();
            var credentials = new TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineCredentials { TenantPrincipalName = "contoso.test" };
            var proxy = Proxy<TalleRex.CoreEsToServerProxy.Proxy.MicrosoftOnlineServices>("agent-password", typeof(RecordingMicrosoftOnline).AssemblyQualifiedName);

            proxy.GetExchangeOnlineMailBoxes(credentials);
            proxy.GetExchangeOnlineMailBoxes(credentials, "anna@contoso.test");

            Assert.Equal(new[] { "contoso.test ", "contoso.test anna@contoso.test" }, RecordingMicrosoftOnline.Calls);
        }

        // The credentials that ExchangeOnlineController sends name the tenant only: the provider signs in with its own
        // tenant admin (MsolTenantAdminUserName/Password) to grant, and to check, full access.
        [Fact]
        public void MailboxFullAccessSignsInAsTheTenantAdminAndRunsAddMailboxPermission()
        {
            System.Web.HttpContext.Current = new System.Web.HttpContext(new System.Web.HttpRequest("", "http://localhost/", ""), new System.Web.HttpResponse(new System.IO.StringWriter()));
            var pool = new RecordingRunspacePool();
            System.Web.HttpContext.Current = null;
            typeof(TalleRex.Providers.MicrosoftOnline.ExchangeOnlines.EoRunspacePool).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, pool);
            var credentials = new TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineCredentials { TenantPrincipalName = "contoso.test", TenantId = Guid.NewGuid().ToString("D"), PanelUserId = 1 };
            var settings = new[] { "MsolTenantAdminUserName=admin@contoso.onmicrosoft.com", "MsolTenantAdminPassword=Pa55" };

            Assert.True(Proxy<TalleRex.CoreEsToServerProxy.Proxy.MicrosoftOnlineServices>("agent-password", typeof(RecordingMicrosoftOnline).AssemblyQualifiedName, settings)
                .AddMailboxPermissionFullAccess(credentials, "shared@contoso.test", "o'neil@contoso.test"));
            // The check's answer is not asserted: the PowerShell reference assembly this runs against gives a PSObject
            // no members, so no answered row can be read here (the member then answers false); its sign-in and script are.
            new RecordingMicrosoftOnline { ProviderSettings = new ServiceProviderSettings(settings) }
                .IsMailboxPermissionFullAccessExist(new TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials { TenantPrincipalName = "contoso.test" }, "shared@contoso.test", "o'neil@contoso.test");

            Assert.Equal(new[]
            {
                "admin@contoso.onmicrosoft.com Pa55 contoso.test: Add-MailboxPermission -AccessRights FullAccess -Identity 'shared@contoso.test' -User 'o''neil@contoso.test' -InheritanceType All -Automapping:$false -Confirm:$false",
                "admin@contoso.onmicrosoft.com Pa55 contoso.test: Get-MailboxPermission -Identity 'shared@contoso.test' | where { $_.AccessRights -Match 'FullAccess' } "
            }, pool.Ran);
        }

        [Fact]
        public void CallsWithABadPasswordOrAnUnknownProviderFailWithoutReachingAProvider()
        {
            Assert.ThrowsAny<Exception>(() => Proxy("guess", typeof(RecordingEdgeProvider).AssemblyQualifiedName).AddDomain("contoso.test"));
            Assert.ThrowsAny<Exception>(() => Proxy("agent-password", "No.Such.Provider, Nowhere").AddDomain("contoso.test"));
            Assert.Empty(RecordingEdgeProvider.Calls);
        }
    }
}
