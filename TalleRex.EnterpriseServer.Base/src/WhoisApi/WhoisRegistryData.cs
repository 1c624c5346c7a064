/*
 * Holds registry-level created, updated and expiry date strings, read when the matching
 * WhoisRecord date is null.
 */
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Base.WhoisApi;

public class WhoisRegistryData
{
    [JsonProperty("createdDate")]
    public string CreatedDate { get; set; }
    [JsonProperty("updatedDate")]
    public string UpdatedDate { get; set; }
    [JsonProperty("expiresDate")]
    public string ExpiresDate { get; set; }
}
