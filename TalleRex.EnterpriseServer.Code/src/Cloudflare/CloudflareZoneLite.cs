using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace TalleRex.EnterpriseServer.Code.Cloudflare
{
    /// <summary>
    /// A zone as Cloudflare API v4 lists it (GET zones): its status ("pending" until the domain points at
    /// the zone's name servers, then "active") and the name servers Cloudflare assigned.
    /// </summary>
    internal sealed class CloudflareZoneLite
    {
        [JsonPropertyName("status")]
        public string Status { get; set; }

        [JsonPropertyName("name_servers")]
        public List<string> NameServers { get; set; }
    }
}
