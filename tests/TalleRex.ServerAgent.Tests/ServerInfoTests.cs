using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Configuration;
using TalleRex.Core;
using TalleRex.Core.Web;
using TalleRex.Providers;
using Xunit;
using IRemoteServerProxyConfiguration = TalleRex.Base.BaseProxy.Configuration.IRemoteServerProxyConfiguration;
using ServiceProxy = TalleRex.Base.BaseProxy.Base.ServiceProxy;
using AutoDiscoveryProxy = global::TalleRex.CoreEsToServerProxy.Proxy.AutoDiscovery;
using ServerInfoAnswer = TalleRex.Base.Core.Web.ServerConnectionInfoInstance;

namespace TalleRex.ServerAgent.Tests
{
    /// <summary>
    /// What the enterprise server learns of a server before it manages it (AutoDiscovery, whose GetServerInfo answers
    /// as ServerInfo's does), and the record the agent keeps of a server.
    /// </summary>
    [Collection("TalleRex.Core.Settings")]
    public class ServerInfoTests : IDisposable
    {
        private class Configuration : IRemoteServerProxyConfiguration
        {
            public string Username => null;
            public string Password => "agent-password";
            public TimeSpan Timeout => TimeSpan.FromSeconds(30);
            public string ServerUrl => "http://agent.test:9003/";
            public RemoteServerSettings ServerSettings { get; } = new RemoteServerSettings();
            public ServiceProviderSettings ProviderSettings { get; } = new ServiceProviderSettings();
            public ServiceProviderSettingsSoapHeader Settings => ServerProxyConfigurator.Settings(this);
            public void Configure(ServiceProxy proxy) { ServerProxyConfigurator.Configure(proxy); }
        }

        private readonly HttpServer server;

        public ServerInfoTests()
        {
            Settings.Current = new TalleRexSection();
            Settings.Security.Password = "agent-password";
            Assert.NotNull(typeof(TalleRex.Providers.AutoDiscovery.WebServices.AutoDiscoveryController).Assembly);
            var config = new HttpConfiguration();
            WebApiSetup.Register(config);
            config.EnsureInitialized();
            server = new HttpServer(config);
            // Under ASP.NET the request's own context names the url the server was called by.
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://agent.test:9003/AutoDiscovery/GetServerInfo", ""), new HttpResponse(new StringWriter()));
        }

        public void Dispose()
        {
            HttpContext.Current = null;
            server.Dispose();
        }

        private AutoDiscoveryProxy Proxy()
        {
            var proxy = ServiceProxy.New<AutoDiscoveryProxy>(new Configuration());
            proxy.ExternalHttpClient = new HttpClient(server);
            return proxy;
        }

        [Fact]
        public void ServerDescribesItselfAtTheUrlItWasCalledBy()
        {
            // Read as the enterprise server's client reads it (TalleRex.CoreEsToServerProxy's proxy does this on a thread of its own, where no
            // request context of this in-memory host is).
            var answer = new HttpClient(server).GetAsync("http://agent.test:9003/AutoDiscovery/GetServerInfo").Result;
            var info = Newtonsoft.Json.JsonConvert.DeserializeObject<ServerInfoAnswer>(answer.Content.ReadAsStringAsync().Result);

            Assert.Equal("http://agent.test:9003", info.Url);
            Assert.Equal(Environment.MachineName, info.ServerName);
            Assert.Equal(typeof(ServerConnectionInfo).Assembly.GetName().Version.ToString(), info.Version);
            Assert.False(string.IsNullOrEmpty(info.CLRName));
            Assert.DoesNotContain("\"SymmetricKey\"", answer.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void HealthCarriesWhatTheAgentsCheckFound()
        {
            // The agent's check needs its ASP.NET host (its SOAP probes read the web configuration): here its answer,
            // as Web API writes the check's ServerHealth, comes from a stand-in on 127.0.0.1.
            var reported = new ServerHealth { Url = "http://agent.test:9003", IsResponding = true, HttpErrorStatusCode = System.Net.HttpStatusCode.OK, BindingsNotWorking = TalleRex.Providers.Base.Core.Bindings.ASMX };
            using (var agent = new HttpStandIn(r => (200, Newtonsoft.Json.JsonConvert.SerializeObject(reported))))
            {
                var proxy = new TalleRex.CoreEsToServerProxy.Proxy.ServerInfo();
                ((ServiceProxy)proxy).EnviromentHelper = new TalleRex.Base.BaseProxy.Helpers.ApiEnviromentHelper(agent.Url);

                var health = proxy.GetHealth();

                Assert.Equal("/ServerInfo/GetHealth", agent.Requests[0].Path);
                Assert.Equal("http://agent.test:9003", health.Url);
                Assert.True(health.IsResponding);
                Assert.Equal((uint)TalleRex.Providers.Base.Core.Bindings.ASMX, health.BindingsNotWorking);
            }
        }

        /// <summary>
        /// The agent as it answers on its own address under Mono: its root, and its ServerInfo SOAP service at
        /// /ServerInfo.asmx (the .asmx markup), which takes only its own namespace's actions, answers GetServerInfo with
        /// what the agent says of itself and echoes the argument of the other calls.
        /// </summary>
        private static (int, string, string) SoapAgent(HttpStandIn.Request r)
        {
            const string ns = "http://elvilio/TalleRex/server/";
            if (r.Method == "GET" && r.Path == "/")
                return (200, "application/json", "{}");
            var action = r.Headers["SOAPAction"]?.Trim('"') ?? "";
            if (r.Path != "/ServerInfo.asmx" || !action.StartsWith(ns))
                return (r.Path == "/ServerInfo.asmx" ? 500 : 404, "text/plain", "Server did not recognize the value of HTTP Header SOAPAction: " + action);
            var op = action.Substring(ns.Length);
            string result;
            if (op == "GetServerInfo")
            {
                var info = ServerConnectionInfos.LocalServerCore("http://" + r.Headers["Host"]);
                info.ServerType = TalleRex.Core.Common.Providers.Base.OS.ServerTypes.Server;
                var xml = new StringWriter();
                new System.Xml.Serialization.XmlSerializer(info.GetType(), new System.Xml.Serialization.XmlRootAttribute(op + "Result") { Namespace = ns })
                    .Serialize(System.Xml.XmlWriter.Create(xml, new System.Xml.XmlWriterSettings { OmitXmlDeclaration = true }), info);
                result = xml.ToString();
            }
            else
                result = new System.Xml.Linq.XElement(System.Xml.Linq.XName.Get(op + "Result", ns),
                    System.Xml.Linq.XDocument.Parse(r.Body).Descendants(System.Xml.Linq.XName.Get(op, ns)).Single().Elements().Single().Value).ToString();
            return (200, "text/xml; charset=utf-8", "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><" + op
                + "Response xmlns=\"" + ns + "\">" + result + "</" + op + "Response></soap:Body></soap:Envelope>");
        }

        [Fact]
        public void HealthCheckFindsTheAgentOnlineOverItsSoapServiceAndKeepsNoRecordOfAServerThatDidNotAnswer()
        {
            // The check as the agent's GetHealth runs it, on its own address, with the bindings its web.config names.
            // (Outside an ASP.NET host, so no request context here.)
            HttpContext.Current = null;
            Settings.Server.AvailableBindings = TalleRex.Providers.Base.Core.Bindings.WSE3Http | TalleRex.Providers.Base.Core.Bindings.WebApiRESTHttp;
            // A server that serves no SOAP service is found responding, not online, and leaves no record behind.
            using (var agent = new HttpStandIn(r => r.Path == "/" ? (200, "{}") : (404, "")))
            {
                var health = ServerHealth.Check(agent.BaseUrl);

                Assert.True(health.IsResponding);
                Assert.False(health.IsOnline);
                var proxy = ServiceProxy.New<TalleRex.CoreEsToServerProxy.Proxy.ServerInfo>(new Configuration());
                proxy.ExternalHttpClient = new HttpClient(server);
                proxy.ResetServerConnectionInfos(false);
            }

            using (var agent = new HttpStandIn(SoapAgent))
            {
                var health = ServerHealth.Check(agent.BaseUrl);

                Assert.True(health.IsOnline);
                Assert.Equal(TalleRex.Core.Common.Providers.Base.OS.ServerTypes.Server, health.Type);
                Assert.Equal(agent.BaseUrl, health.Info.Url);
                Assert.All(agent.Requests.Where(r => r.Method == "POST"), r => Assert.Equal("/ServerInfo.asmx", r.Path));
            }
        }

        [Fact]
        public void IsInstalledAnswersWhatTheNamedProviderSaysAndAnUnknownOneFails()
        {
            var installed = Proxy().IsInstalled(typeof(RecordingEdgeProvider).FullName + ", TalleRex.ServerAgent.Tests");
            Assert.True(installed.IsSuccess);
            Assert.True(installed.Value);

            var unknown = Proxy().IsInstalled("TalleRex.Providers.NoSuchProvider, TalleRex.Providers");
            Assert.False(unknown.IsSuccess);
            Assert.False(unknown.Value);
        }

        [Fact]
        public void SavedRecordReadsBackWithoutAnExpiredKey()
        {
            var record = new ServerConnectionInfoInstance("http://agent.test:9003/")
            {
                ServerName = "agent1",
                Version = new Version(2, 3),
                SymmetricKey = new byte[] { 1, 2, 3 },
                SymmetricKeyHash = "h1",
                SymmetricKeyExpires = DateTime.Now.AddMinutes(-1)
            };
            var stream = new MemoryStream();
            record.Save(new BinaryWriter(stream));
            stream.Position = 0;

            var read = ServerConnectionInfoInstance.Load(new BinaryReader(stream));

            Assert.Equal("http://agent.test:9003", read.Url);
            Assert.Equal("http://agent.test:9003", read.HttpUrl);
            Assert.Equal("agent1", read.ServerName);
            Assert.Equal("2.3", read.Version.ToString());
            Assert.Null(read.SymmetricKey);
            Assert.Null(read.SymmetricKeyHash);
        }

        [Fact]
        public void UpdatingARecordReachedByItsOtherAddressKeepsTheRecord()
        {
            var cache = new ServerConnectionInfoCache();
            var record = new ServerConnectionInfoInstance("http://agent.test:9003/") { HttpsUrl = "https://agent.test:9004" };
            cache.Add(record);

            cache.Update(cache.Single(i => i is ServerConnectionInfoWrapper));

            Assert.Contains(record, cache);
            Assert.Equal(2, cache.Count);
        }

        [Fact]
        public void HashDependsOnTheServerAndNotOnItsAddressOrKey()
        {
            var a = new ServerConnectionInfoInstance("http://agent.test:9003/") { ServerName = "agent1", SymmetricKey = new byte[] { 1 } };
            var b = new ServerConnectionInfoInstance("http://agent.test:9003/") { ServerName = "agent1", Url = "http://alias.test:9003" };
            var c = new ServerConnectionInfoInstance("http://agent.test:9003/") { ServerName = "agent2" };

            Assert.Equal(a.Hash, b.Hash);
            Assert.NotEqual(a.Hash, c.Hash);
        }

        [Fact]
        public void ReadingTheHashKeepsAPendingChangeToFlush()
        {
            var record = new ServerConnectionInfoInstance("http://agent.test:9003/") { ServerName = "agent1", Dirty = true };

            Assert.NotNull(record.Hash);
            Assert.True(record.Dirty);
        }
    }
}
