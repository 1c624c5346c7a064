/*
 * Envelope that places one note under the top-level JSON key request_note.
 */
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.ManageEngine.Api.Models;

public class ManageEngineSdpApiUpdateRequestNote
{
    [JsonProperty("request_note")] public ManageEngineSdpApiRequestNote RequestNote { get; set; }
}
