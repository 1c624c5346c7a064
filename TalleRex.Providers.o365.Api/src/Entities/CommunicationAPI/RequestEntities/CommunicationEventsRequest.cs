/*
 * Builds the body of a communication events request. The constructor sets all five values, and
 * they serialize under the JSON keys given by their attributes, so Cookie goes out as "lastCookie"
 * and Domains as "tenantDomains".
 */
using TalleRex.Providers.MicrosoftOnlineServices.CommunicationService;
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.CommunicationAPI.RequestEntities
{
    public class CommunicationEventsRequest
    {
        /// <summary>
        /// Values are stored exactly as given; pastDays is not range-checked, so zero or negative
        /// values reach the request unchanged.
        /// </summary>
        public CommunicationEventsRequest(string cookie, string[] domains, EventType[] eventTypes, int pastDays, string locale )
        {
            Cookie = cookie;
            Domains = domains;
            EventTypes = eventTypes;
            PastDays = pastDays;
            Locale = locale;
        }

        /// <summary>
        /// A null cookie is serialized as null unless the serializer settings drop null values.
        /// </summary>
        [JsonProperty("lastCookie")]
        public string Cookie { get; set; }

        [JsonProperty("tenantDomains")]
        public string[] Domains { get; set; }

        [JsonProperty("preferredEventTypes")]
        public EventType[] EventTypes { get; set; }

        [JsonProperty("pastDays")]
        public int PastDays { get; set; }

        [JsonProperty("locale")]
        public string Locale { get; set; }
    }
}
