using System;
using System.Net.Http;
using System.Web.Http;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Configuration;
using TalleRex.Core;
using TalleRex.Core.Web;
using TalleRex.Providers;
using TalleRex.Providers.DomainRegistrar.Godaddy;
using Xunit;
using IRemoteServerProxyConfiguration = TalleRex.Base.BaseProxy.Configuration.IRemoteServerProxyConfiguration;
using ServiceProxy = TalleRex.Base.BaseProxy.Base.ServiceProxy;
using RegistrarProxy = TalleRex.CoreEsToServerProxy.Proxy.DomainRegistrar;

namespace TalleRex.ServerAgent.Tests
{
    /// <summary>
    /// The enterprise server's DomainRegistrar proxy, through the agent's DomainRegistrar service, to the Godaddy
    /// provider, which calls the registrar API that its settings point at (a stand-in on 127.0.0.1).
    /// </summary>
    [Collection("TalleRex.Core.Settings")]
    public class DomainRegistrarChainTests : IDisposable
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

        private readonly HttpServer server;
        private readonly HttpStandIn registrar;
        private readonly string registrarUrl;
        private (int Status, string Body) answer;

        public DomainRegistrarChainTests()
        {
            Settings.Current = new TalleRexSection();
            Settings.Security.Password = "agent-password";
            Assert.NotNull(typeof(TalleRex.Providers.DomainRegistrar.WebServices.DomainRegistrarController).Assembly);
            var config = new HttpConfiguration();
            WebApiSetup.Register(config);
            config.EnsureInitialized();
            server = new HttpServer(config);

            registrar = new HttpStandIn(r => answer);
            registrarUrl = registrar.Url;
        }

        public void Dispose()
        {
            registrar.Dispose();
            server.Dispose();
        }

        /// <summary>The first request the registrar saw, as "METHOD path|Authorization".</summary>
        private string FirstRequest()
        {
            var request = registrar.Requests[0];
            return request.Method + " " + request.PathAndQuery + "|" + request.Authorization;
        }

        private RegistrarProxy Proxy()
        {
            var configuration = new Configuration();
            configuration.ProviderSettings.ProviderName = "GoDaddy";
            configuration.ProviderSettings.ProviderType = typeof(Godaddy).AssemblyQualifiedName;
            configuration.ProviderSettings["ApiUrl"] = registrarUrl;
            configuration.ProviderSettings["ApiKey"] = "key1";
            configuration.ProviderSettings["ApiSecretPassword"] = "secret1";
            var proxy = ServiceProxy.New<RegistrarProxy>(configuration);
            proxy.ExternalHttpClient = new HttpClient(server);
            return proxy;
        }

        [Fact]
        public void DnsRecordsOfADomainComeFromTheRegistrarNamedInTheProviderSettings()
        {
            answer = (200, "[{\"type\":\"MX\",\"name\":\"@\",\"data\":\"mail.contoso.test\",\"ttl\":3600,\"priority\":10}]");

            var records = Proxy().GetDnsRecords("shopper1", "contoso.test", TalleRex.Providers.Base.DNS.DnsRecordType.MX, null, null, 5);

            Assert.Equal("GET /v1/domains/contoso.test/records/MX?limit=5|sso-key key1:secret1", FirstRequest());
            var record = Assert.Single(records);
            Assert.Equal("mail.contoso.test", record.RecordData);
            Assert.Equal(10, record.MxPriority);
        }

        [Fact]
        public void CheckDomainAsksTheRegistrarWhetherTheDomainIsFree()
        {
            answer = (200, "{\"available\":true,\"domain\":\"contoso.test\"}");

            var result = Proxy().CheckDomain("contoso.test", true);

            Assert.StartsWith("GET /v1/domains/available?domain=contoso.test&forTransfer=true&", FirstRequest());
            Assert.True(result.Avail);
        }

        [Fact]
        public void ADomainTheRegistrarDoesNotKnowIsNone()
        {
            answer = (404, "{\"code\":\"NOT_FOUND\",\"message\":\"Domain not found\"}");

            Assert.Null(Proxy().GetRegistredDomain("shopper1", "unknown.test"));
        }

        [Fact]
        public void ARegistrarErrorReachesTheEnterpriseServerAsAFailedCall()
        {
            answer = (422, "{\"code\":\"INVALID_BODY\",\"message\":\"domain is not valid\"}");

            Assert.ThrowsAny<Exception>(() => Proxy().GetDnsRecords("shopper1", "bad..test", null, null, null, null));

            Assert.StartsWith("GET /v1/domains/bad..test/records|", FirstRequest());
        }
    }
}
