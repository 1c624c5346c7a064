/*
 * Maps the JSON reply of an IP geolocation service onto plain classes with Newtonsoft.Json. The
 * main record holds the address, ISP, connection type, domains and an error text, and nests a
 * location object under the "location" key and an object under the "as" key. A JSON key missing
 * from the reply leaves its property at its default.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Base.IPGeolocationApi
{
    public class IPGeolocationApiMainRecord
    {
        [JsonProperty("ip")]
        public string Ip { get; set; }

        [JsonProperty("location")]
        public IPGeolocationApiLocation Location { get; set; }

        [JsonProperty("domains")]
        public List<string> Domains { get; set; }

        [JsonProperty("as")]
        public IPGeolocationApiAs As { get; set; }

        [JsonProperty("isp")]
        public string Isp { get; set; }

        [JsonProperty("connectionType")]
        public string ConnectionType { get; set; }
        /// <summary>
        /// Filled from an "error" key in the reply; null when that key is absent.
        /// </summary>
        [JsonProperty("error")]
        public string Error { get; set; }

        /// <summary>
        /// No JSON key is named for it, so Newtonsoft maps it by its own name; it stays null unless
        /// the reply has a matching key or other code sets it.
        /// </summary>
        public string FullJsonResponse { get; set; }
    }

    public class IPGeolocationApiLocation
    {
        [JsonProperty("country")]
        public string Country { get; set; }

        [JsonProperty("region")]
        public string Region { get; set; }

        [JsonProperty("city")]
        public string City { get; set; }

        /// <summary>
        /// Nullable, so a reply with no "lat" or "lng", or with null there, leaves these null
        /// rather than 0.
        /// </summary>
        [JsonProperty("lat")]
        public double? Latitude { get; set; }

        [JsonProperty("lng")]
        public double? Longitude { get; set; }

        [JsonProperty("postalCode")]
        public string PostalCode { get; set; }
        [JsonProperty("timezone")]
        public string Timezone { get; set; }

        [JsonProperty("geonameId")]
        public string GeonameId { get; set; }
    }

    public class IPGeolocationApiAs
    {
        [JsonProperty("asn")]
        public string Asn { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
        
        [JsonProperty("route")]
        public string Route { get; set; }

        [JsonProperty("domain")]
        public string Domain { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
    }
}
