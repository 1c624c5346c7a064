using System.IO;
using System.Linq;
using Microsoft.Exchange.Data.Mime;
using Microsoft.Exchange.Data.Transport;
using Microsoft.Exchange.Data.Transport.Email;
using Microsoft.Exchange.Data.Transport.Routing;
using Xunit;

namespace TalleRex.Providers.Remote.Tests
{
    /// <summary>
    /// The sender-based routing agent (TalleRex.SbrAgent) loaded by the transport host stand-in the way Exchange loads it, asking
    /// a stand-in of the enterprise server for the routing domains.
    /// </summary>
    public class SbrTransportAgentTests
    {
        private static TransportHost LoadAgent(HttpStandIn enterpriseServer)
        {
            // The agent reads its settings from TalleRex.SbrAgent.dll.config beside its assembly.
            var agentPath = typeof(TalleRex.SbrAgent.SbrRoutingAgentFactory).Assembly.Location;
            File.WriteAllText(agentPath + ".config",
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><appSettings>"
                + "<add key=\"LogLevel\" value=\"3\" /><add key=\"RefreshInterval\" value=\"5\" />"
                + "<add key=\"EsUrl\" value=\"" + enterpriseServer.BaseUrl + "\" />"
                + "<add key=\"ServerUrl\" value=\"http://exchange01.corp.test\" /><add key=\"ApiKey\" value=\"key-7\" />"
                + "</appSettings></configuration>");
            var server = new SmtpServer(new[] { new AcceptedDomain("Corp.test"), new AcceptedDomain("contoso.test") });
            return new TransportHost(agentPath, "TalleRex.SbrAgent.SbrRoutingAgentFactory", server);
        }

        private static MailItem Mail(string from, string authAs, params string[] to)
        {
            var headers = new HeaderList();
            if (authAs != null)
                headers.Add(new Header("X-MS-Exchange-Organization-AuthAs", authAs));
            return new MailItem(new RoutingAddress(from), to.Select(t => new EnvelopeRecipient(new RoutingAddress(t))),
                new EmailMessage("<m1@corp.test>", "Quarterly figures", new MimeDocument(new MimePart(headers))));
        }

        [Fact]
        public void RoutesOutsideRecipientsOfARoutedSenderDomain()
        {
            using (var es = new HttpStandIn(r => (200, "[\"contoso.test.sbr\",\"fabrikam.test.sbr\"]")))
            {
                var host = LoadAgent(es);
                var mail = Mail("Anna@Contoso.test", "Internal", "bob@outside.test", "carl@corp.test", "dora@elsewhere.test");

                var source = host.Submit(mail);

                var call = es.Requests.Single();
                Assert.Equal("GET", call.Method);
                Assert.Equal("/esTransportAgentApi/GetSbrAddresses", call.PathAndQuery);
                Assert.Equal("key-7", call.Headers["ApiKey"]);
                Assert.Equal("http://exchange01.corp.test/", call.Headers["Referer"]);

                var outside = source.GetRoutingOverride(mail.Recipients[0]);
                Assert.Equal("contoso.test.sbr", outside.RoutingDomain.ToString());
                Assert.Equal(DeliveryQueueDomain.UseOverrideDomain, outside.DeliveryQueueDomain);
                Assert.Null(source.GetRoutingOverride(mail.Recipients[1]));
                Assert.NotNull(source.GetRoutingOverride(mail.Recipients[2]));
            }
        }

        [Fact]
        public void LeavesAnonymousMailAndUnroutedSendersAlone()
        {
            using (var es = new HttpStandIn(r => (200, "[\"contoso.test.sbr\"]")))
            {
                var host = LoadAgent(es);
                var anonymous = Mail("anna@contoso.test", "Anonymous", "bob@outside.test");
                var unrouted = Mail("erik@fabrikam.test", null, "bob@outside.test");

                Assert.Null(host.Submit(anonymous).GetRoutingOverride(anonymous.Recipients[0]));
                Assert.Null(host.Submit(unrouted).GetRoutingOverride(unrouted.Recipients[0]));
            }
        }
    }
}
