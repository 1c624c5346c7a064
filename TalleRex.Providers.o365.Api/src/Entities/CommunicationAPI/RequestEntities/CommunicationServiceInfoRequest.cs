/*
 * Builds a service info request body from a cookie, tenant domains and locale, the same keys as
 * the events request without event types and days.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.CommunicationAPI.RequestEntities
{
    public class CommunicationServiceInfoRequest
    {
        /// <summary>
        /// Stores the arguments as given; none of them is checked for null.
        /// </summary>
        public CommunicationServiceInfoRequest(string cookie, string[] domains, string locale)
        {
            Cookie = cookie;
            Domains = domains;
            Locale = locale;
        }

        [JsonProperty("lastCookie")]
        public string Cookie { get; set; }

        [JsonProperty("tenantDomains")]
        public string[] Domains { get; set; }

        [JsonProperty("locale")]
        public string Locale { get; set; }
    }
}
