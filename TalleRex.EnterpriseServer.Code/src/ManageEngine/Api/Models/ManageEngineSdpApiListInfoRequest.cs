/*
 * Query envelope placing paging and search settings under the list_info key.
 */
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.ManageEngine.Api.Models;

public class ManageEngineSdpApiListInfoRequest
{
    [JsonProperty("list_info")]
    public ManageEngineSdpApiListInfoRequestItem ListInfo { get; set; }
}
