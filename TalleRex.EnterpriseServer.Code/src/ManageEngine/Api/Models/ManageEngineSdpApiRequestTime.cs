/*
 * Timestamp pair of a display string and a millisecond value; ConvertTimestamp and
 * ConvertDateTimeToTimestamp convert it.
 */
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.ManageEngine.Api.Models;

public class ManageEngineSdpApiRequestTime
{
    [JsonProperty("display_value")]
    public string DisplayValue { get; set; }
    
    // Represents total number of milliseconds.
    [JsonProperty("value")]
    public long Value { get; set; }
}
