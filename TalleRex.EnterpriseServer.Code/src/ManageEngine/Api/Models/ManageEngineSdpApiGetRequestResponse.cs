/*
 * Reply to reading one request: a single status object and the request under the request key.
 */
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.ManageEngine.Api.Models;

public class ManageEngineSdpApiGetRequestResponse
{
    [JsonProperty("response_status")]
    public ManageEngineSdpApiResponseStatus ResponseStatus { get; set; }
    
    [JsonProperty("request")]
    public ManageEngineSdpApiRequest Request { get; set; }
}
