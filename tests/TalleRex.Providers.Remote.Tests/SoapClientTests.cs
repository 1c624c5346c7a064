using System.Linq;
using System.Threading;
using Xunit;

namespace TalleRex.Providers.Remote.Tests
{
    /// <summary>The wsdl-generated SOAP clients (TalleRex.Providers.Statistics statistics, TalleRex.Providers.Mail.SM mail server) against a SOAP stand-in.</summary>
    public class SoapClientTests
    {
        /// <summary>A SOAP 1.1 answer: the given body element inside an envelope.</summary>
        private static (int, string, string) Soap(string bodyXml) => (200, "text/xml; charset=utf-8",
            "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
            + bodyXml + "</soap:Body></soap:Envelope>");

        [Fact]
        public void StatisticsSiteAdminAddsASite()
        {
            const string ns = "http://www.smartertools.com/smarterstats/SiteAdmin.asmx";
            using (var server = new HttpStandIn(r => Soap(
                "<AddSiteResponse xmlns=\"" + ns + "\"><AddSiteResult><Result>true</Result></AddSiteResult></AddSiteResponse>")))
            {
                var client = new TalleRex.Providers.Statistics.SiteAdmin { Url = server.BaseUrl + "/services/siteadmin.asmx" };

                var result = client.AddSite("admin", "pw", "owner", "opw", "First", "Last", 1, 42, "example.test",
                    "C:\\logs\\example.test", "W3C", "*.log", 30, "C:\\stats", 12, "C:\\export", "http://stats/export", 4);

                Assert.NotNull(result);
                var sent = server.Requests.Single();
                Assert.Equal("POST", sent.Method);
                Assert.Equal("/services/siteadmin.asmx", sent.PathAndQuery);
                Assert.Equal("\"" + ns + "/AddSite\"", sent.Headers["SOAPAction"]);
                Assert.Contains("<AddSite xmlns=\"" + ns + "\">", sent.Body);
                Assert.Contains("<SiteID>42</SiteID>", sent.Body);
                Assert.Contains("<DomainName>example.test</DomainName>", sent.Body);
            }
        }

        [Fact]
        public void MailServerDomainAdminAddsADomain()
        {
            using (var server = new HttpStandIn(r => Soap(
                "<AddDomainResponse xmlns=\"http://tempuri.org/\"><AddDomainResult><Result>true</Result></AddDomainResult></AddDomainResponse>")))
            {
                var client = new TalleRex.Mail.SM15.DomainAdmin.svcDomainAdmin { Url = server.BaseUrl + "/Services/svcDomainAdmin.asmx" };

                var result = client.AddDomain("admin", "pw", "example.test", "D:\\Mail\\example.test", "postmaster", "ppw",
                    "Post", "Master", "10.0.0.5", 143, 110, 25, 50, 2048L, 100, 500, 10240, 200, 5, 3,
                    true, true, true, false, true, false, "lists@example.test");

                Assert.IsType<TalleRex.Mail.SM15.DomainAdmin.GenericResult>(result);
                var sent = server.Requests.Single();
                Assert.Equal("\"http://tempuri.org/AddDomain\"", sent.Headers["SOAPAction"]);
                Assert.Contains("<DomainName>example.test</DomainName>", sent.Body);
                Assert.Contains("<MaxDomainSizeInMB>2048</MaxDomainSizeInMB>", sent.Body);
                Assert.Contains("<RequireSmtpAuthentication>true</RequireSmtpAuthentication>", sent.Body);
            }
        }

        [Fact]
        public void MailServerListsSystemAdminsAsynchronously()
        {
            // svcServerAdmin.AccessLists.cs ends after the two-argument ListSystemAdminsAsync; the call runs through the
            // overload and completion handler that finish it.
            using (var server = new HttpStandIn(r => Soap(
                "<ListSystemAdminsResponse xmlns=\"http://tempuri.org/\"><ListSystemAdminsResult /></ListSystemAdminsResponse>")))
            {
                var client = new TalleRex.Mail.SM15.ServerAdmin.svcServerAdmin { Url = server.BaseUrl + "/Services/svcServerAdmin.asmx" };
                var done = new ManualResetEventSlim();
                TalleRex.Mail.SM15.ServerAdmin.ListSystemAdminsCompletedEventArgs completed = null;
                client.ListSystemAdminsCompleted += (sender, e) => { completed = e; done.Set(); };

                client.ListSystemAdminsAsync("admin", "pw");

                Assert.True(done.Wait(10000));
                Assert.Null(completed.Error);
                Assert.NotNull(completed.Result);
                Assert.Equal("\"http://tempuri.org/ListSystemAdmins\"", server.Requests.Single().Headers["SOAPAction"]);
            }
        }
    }
}
