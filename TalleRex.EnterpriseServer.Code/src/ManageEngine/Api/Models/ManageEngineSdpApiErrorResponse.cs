/*
 * Error body shape that EnsureSuccessStatusCodeAsync parses for status codes and messages.
 */
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.ManageEngine.Api.Models;

public class ManageEngineSdpApiErrorResponse
{
    [JsonProperty("response_status")]
    public ManageEngineSdpApiResponseStatus? ResponseStatus { get; set; }
}
