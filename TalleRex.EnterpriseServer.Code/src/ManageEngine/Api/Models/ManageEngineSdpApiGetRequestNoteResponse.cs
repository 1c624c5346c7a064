/*
 * Reply to reading one note: a status object plus the note, which stays null when absent.
 */
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.ManageEngine.Api.Models;

public class ManageEngineSdpApiGetRequestNoteResponse
{
    [JsonProperty("response_status")]
    public ManageEngineSdpApiResponseStatus ResponseStatus { get; set; }

    [JsonProperty("request_note")]
    public ManageEngineSdpApiRequestNote? RequestNote { get; set; }
}
