/*
 * Request status with its id, name, internal name and color. The InProgress and StopTimer flags
 * read as false when absent, and are always written when serialized because they are value types.
 */
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.ManageEngine.Api.Models;

public class ManageEngineSdpApiRequestStatus
{
    [JsonProperty("in_progress")]
    public bool InProgress { get; set; }
    
    [JsonProperty("internal_name")]
    public string InternalName { get; set; }
    
    [JsonProperty("stop_timer")]
    public bool StopTimer { get; set; }

    [JsonProperty("color")]
    public string Color { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("id")]
    public string Id { get; set; }
}
