/*
 * Maps a request note to JSON through Newtonsoft.Json attributes. Each property takes the
 * snake_case key named in its attribute, so ShowToRequester becomes show_to_requester.
 */
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.ManageEngine.Api.Models;

public class ManageEngineSdpApiRequestNote
{
    [JsonProperty("id")] public long Id { get; set; }

    [JsonProperty("description")] public string Description { get; set; }

    [JsonProperty("show_to_requester")] public bool ShowToRequester { get; set; }

    [JsonProperty("notify_technician")] public bool NotifyTechnician { get; set; }

    [JsonProperty("add_to_linked_requests")]
    public bool AddToLinkedRequests { get; set; }
}
