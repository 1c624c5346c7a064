using System.Linq;
using System.ServiceModel;
using System.Xml.Linq;
using TalleRex.Providers.DNS.DynectProxy;
using Xunit;

namespace TalleRex.Providers.Small.Tests
{
    public class DynectClientTests
    {
        [Fact]
        public void ListingDnskeyRecordsPostsASoapRequestAndReadsTheReply()
        {
            const string reply =
                "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body>" +
                "<GetDNSKEYRecordsResponse xmlns=\"urn:dynect\"><GetDNSKEYRecordsResponse>" +
                "<job_id xmlns=\"\">42</job_id><status xmlns=\"\">success</status>" +
                "</GetDNSKEYRecordsResponse></GetDNSKEYRecordsResponse></s:Body></s:Envelope>";
            using (var api = new HttpStandIn(r => (200, "text/xml; charset=utf-8", reply)))
            {
                var client = new DynectClient(new BasicHttpBinding(), new EndpointAddress(api.Url));

                var result = client.GetDNSKEYRecords(new GetDNSKEYRecordsRequestType { token = "tok-1", zone = "example.com", fqdn = "www.example.com" });

                Assert.Equal("42", result.job_id);
                Assert.Equal("success", result.status);
                var request = api.Requests.Single();
                Assert.Equal("POST", request.Method);
                Assert.StartsWith("text/xml", request.ContentType);
                var body = XDocument.Parse(request.Body).Descendants(XName.Get("GetDNSKEYRecordsRequest", "urn:dynect")).Last();
                Assert.Equal("tok-1", (string)body.Element("token"));
                Assert.Equal("example.com", (string)body.Element("zone"));
                Assert.Equal("www.example.com", (string)body.Element("fqdn"));
            }
        }
    }
}
