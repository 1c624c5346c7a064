/*
 * Postal address and phone number of a contact, mapped to snake_case JSON keys, with id,
 * object_type and etag inherited from CrestBaseObject; CrestProfile carries one as
 * default_address.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.CrestApi
{
    public class CrestAddress : CrestBaseObject
    {
        [JsonProperty("first_name")]
        public string FirstName { get; set; }

        [JsonProperty("last_name")]
        public string LastName { get; set; }

        /// <summary>
        /// Every field is a plain string, so no format, length or country rule is checked here.
        /// </summary>
        [JsonProperty("address_line1")]
        public string AddressLine1 { get; set; }
        [JsonProperty("address_line2")]
        public string AddressLine2 { get; set; }
        [JsonProperty("city")]
        public string City { get; set; }
        [JsonProperty("region")]
        public string Region { get; set; }
        [JsonProperty("postal_code")]
        public string PostalCode { get; set; }
        [JsonProperty("country")]
        public string Country { get; set; }
        [JsonProperty("phone_number")]
        public string PhoneNumber { get; set; }

    }
}
