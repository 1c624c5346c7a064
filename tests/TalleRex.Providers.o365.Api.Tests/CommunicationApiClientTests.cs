using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using TalleRex.Providers.MicrosoftOnlineServices.CommunicationService;
using TalleRex.Providers.MicrosoftOnlineServices.Exceptions;
using Xunit;

namespace TalleRex.Providers.o365.Api.Tests
{
    /// <summary>
    /// The Office 365 service communications client against a stand-in of the service at the
    /// configured admin API address.
    /// </summary>
    public class CommunicationApiClientTests
    {
        [Fact]
        public void GetServiceInformationForDomains_RegistersOnceAndKeepsDomainsWithServices()
        {
            using (var service = new HttpStandIn(r =>
            {
                if (r.Path.EndsWith("/Register"))
                    return (200, "{\"RegistrationCookie\":\"cookie-1\"}");
                var domain = (string)JObject.Parse(r.Body)["tenantDomains"][0];
                return domain == "contoso.com"
                    ? (200, "[{\"Key\":\"contoso.com\",\"Value\":[{\"ServiceName\":\"Exchange\",\"DisplayName\":\"Exchange Online\"}]}]")
                    : (200, "[]");
            }))
            {
                var client = new CommunicationApiClient(service.Url, "admin@contoso.com", "secret");

                var result = client.GetServiceInformationForDomains(new[] { "contoso.com", "fabrikam.com" }, "en-US");

                Assert.Equal(new[] { "contoso.com" }, result.Keys.ToArray());
                Assert.Equal("Exchange Online", result["contoso.com"].Single().DisplayName);

                var requests = service.Requests.ToArray();
                Assert.Single(requests, r => r.Path.EndsWith("/Register"));
                var infoRequests = requests.Where(r => r.Path.EndsWith("/GetServiceInformationForTenantDomains")).ToArray();
                Assert.Equal(2, infoRequests.Length);
                Assert.All(infoRequests, r => Assert.Equal("cookie-1", (string)JObject.Parse(r.Body)["lastCookie"]));
                Assert.Equal("en-US", (string)JObject.Parse(infoRequests[0].Body)["locale"]);
            }
        }

        [Fact]
        public void GetEventsForDomains_ReadsIncidentsThatTheEventListSortsOut()
        {
            using (var service = new HttpStandIn(r =>
            {
                if (r.Path.EndsWith("/Register"))
                    return (200, "{\"RegistrationCookie\":\"cookie-1\"}");
                return (200, "{\"EventsByTenantDomain\":[{\"Key\":\"contoso.com\",\"Value\":[" +
                    "{\"__type\":\"Incident:#Microsoft.Exchange.ServiceStatus.TenantCommunications.Data\",\"Id\":\"EX1\",\"Title\":\"Mail delay\",\"Status\":\"Service degradation\"}," +
                    "{\"__type\":\"PlannedMaintenance:#Microsoft.Exchange.ServiceStatus.TenantCommunications.Data\",\"Id\":\"PM1\"}]}]}");
            }))
            {
                var client = new CommunicationApiClient(service.Url, "admin@contoso.com", "secret");

                var info = client.GetEventsForDomains(new[] { "contoso.com" }, new[] { EventType.Incident }, 7, "en-US");
                var item = Assert.Single(new TenantDomainEventList(info).Events);

                Assert.Equal("contoso.com", item.DomainName);
                Assert.Equal("EX1", Assert.Single(item.Incidents).Id);
                Assert.Equal("PM1", Assert.Single(item.PlannedMaintenances).Id);
                Assert.Empty(item.MessageCenterMessagees);

                var sent = JObject.Parse(service.Requests.Single(r => r.Path.EndsWith("/GetEventsForTenantDomains")).Body);
                Assert.Equal("cookie-1", (string)sent["lastCookie"]);
                Assert.Equal(7, (int)sent["pastDays"]);
            }
        }

        [Fact]
        public void FailedReply_BecomesCrestApiExceptionWithTheServiceCode()
        {
            using (var service = new HttpStandIn(r =>
                (403, "{\"code\":\"42\",\"error_code\":\"0x800ccc00\",\"message\":\"Access denied\"}")))
            {
                var client = new CommunicationApiClient(service.Url, "admin@contoso.com", "wrong");

                var error = Assert.Throws<AggregateException>(() => client.GetRegistrationCookie());

                var crestError = Assert.IsType<CrestApiException>(error.InnerException);
                Assert.Equal(42, crestError.Code);
                Assert.Equal("0x800ccc00", crestError.ErrorCode);
                Assert.Equal("Access denied", crestError.Message);
            }
        }
    }
}
