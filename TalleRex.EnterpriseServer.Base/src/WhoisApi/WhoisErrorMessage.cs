/*
 * Binds the error code and message fields of a WHOIS error response.
 */
using Newtonsoft.Json;
namespace TalleRex.EnterpriseServer.Base.WhoisApi;

public class WhoisErrorMessage
{
    [JsonProperty("errorCode")]
    public string? ErrorCode { get; set; }
    [JsonProperty("msg")]
    public string? Msg { get; set; }
}
