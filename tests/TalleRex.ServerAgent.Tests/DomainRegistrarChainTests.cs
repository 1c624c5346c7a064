using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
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
        private readonly HttpListener registrar = new HttpListener();
        private readonly string registrarUrl;

        public DomainRegistrarChainTests()
        {
            Settings.Current = new TalleRexSection();
            Settings.Security.Password = "agent-password";
            Assert.NotNull(typeof(TalleRex.Providers.DomainRegistrar.WebServices.DomainRegistrarController).Assembly);
            var config = new HttpConfiguration();
            WebApiSetup.Register(config);
            config.EnsureInitialized();
            server = new HttpServer(config);

            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            registrarUrl = "http://127.0.0.1:" + port + "/";
            registrar.Prefixes.Add(registrarUrl);
            registrar.Start();
        }

        public void Dispose()
        {
            registrar.Close();
            server.Dispose();
        }

        /// <summary>Answers one registrar request with the given status and body; gives back "METHOD path|Authorization".</summary>
        private Task<string> AnswerOnce(int status, string json)
        {
            return Task.Run(() =>
            {
                var context = registrar.GetContext();
                string seen = context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery + "|" + context.Request.Headers["Authorization"];
                var body = Encoding.UTF8.GetBytes(json);
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
                return seen;
            });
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
            var request = AnswerOnce(200, "[{\"type\":\"MX\",\"name\":\"@\",\"data\":\"mail.contoso.test\",\"ttl\":3600,\"priority\":10}]");

            var records = Proxy().GetDnsRecords("shopper1", "contoso.test", TalleRex.Providers.Base.DNS.DnsRecordType.MX, null, null, 5);

            Assert.Equal("GET /v1/domains/contoso.test/records/MX?limit=5|sso-key key1:secret1", request.Result);
            var record = Assert.Single(records);
            Assert.Equal("mail.contoso.test", record.RecordData);
            Assert.Equal(10, record.MxPriority);
        }

        [Fact]
        public void ARegistrarErrorReachesTheEnterpriseServerAsAFailedCall()
        {
            var request = AnswerOnce(422, "{\"code\":\"INVALID_BODY\",\"message\":\"domain is not valid\"}");

            Assert.ThrowsAny<Exception>(() => Proxy().GetDnsRecords("shopper1", "bad..test", null, null, null, null));

            Assert.StartsWith("GET /v1/domains/bad..test/records|", request.Result);
        }
    }
}
