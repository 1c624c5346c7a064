/*
 * Contact profile of a customer: name, email, company, culture, language, a read-only default
 * address and a type string, all mapped to snake_case JSON.
 */
using TalleRex.Providers.o365.Api.Entities.CrestApi.Links;
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.CrestApi
{
    public class CrestProfile : CrestBaseObject
    {
        [JsonProperty("first_name")]
        public string FirstName { get; set; }


        [JsonProperty("last_name")]
        public string LastName { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("company_name")]
        public string CompanyName { get; set; }

        [JsonProperty("culture")]
        public string Culture { get; set; }

        [JsonProperty("language")]
        public string Language { get; set; }
        /// <summary>
        /// read_only
        /// </summary>
        [JsonProperty("default_address")]
        public CrestAddress Address { get; set; }

        /// <summary>
        /// A free string; no allowed values are checked here.
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>
        /// Uses the base link set (self, update, add); profiles have no link class of their own.
        /// </summary>
        [JsonProperty("links")]
        public CrestBaseLinks Links { get; set; }
    }
}
