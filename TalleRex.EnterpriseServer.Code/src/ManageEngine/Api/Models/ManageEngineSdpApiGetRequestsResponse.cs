/*
 * List reply: unlike the single-item replies, response_status is an array here; list_info carries
 * paging state and requests holds the page's items.
 */
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.ManageEngine.Api.Models;

public class ManageEngineSdpApiGetRequestsResponse
{
    [JsonProperty("response_status")]
    public ManageEngineSdpApiResponseStatus[]? ResponseStatus { get; set; }
    
    [JsonProperty("list_info")]
    public ManageEngineSdpApiListInfo? ListInfo { get; set; }
    
    [JsonProperty("requests")]
    public ManageEngineSdpApiRequest[]? Requests { get; set; }   
}
