/*
 * One entry of a status messages array. The attribute maps the JSON key message onto
 * MessageMessage.
 */
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.ManageEngine.Api.Models;

public class ManageEngineSdpApiResponseStatusMessage
{
    [JsonProperty("status_code")] public long StatusCode { get; set; }

    [JsonProperty("type")] public string Type { get; set; }

    [JsonProperty("message")] public string MessageMessage { get; set; }
}
