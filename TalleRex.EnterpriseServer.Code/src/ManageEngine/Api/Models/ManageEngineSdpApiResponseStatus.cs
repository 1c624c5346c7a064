/*
 * Holds a response status read from JSON: a numeric status_code, a status string and an array of
 * message entries.
 */
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.ManageEngine.Api.Models;

public class ManageEngineSdpApiResponseStatus
{
    [JsonProperty("status_code")] public long StatusCode { get; set; }

    [JsonProperty("messages")] public ManageEngineSdpApiResponseStatusMessage[] Messages { get; set; }

    [JsonProperty("status")] public string Status { get; set; }
}
