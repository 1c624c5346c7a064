/*
 * JSON envelope placing one note under the request_note key.
 */
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.ManageEngine.Api.Models;

public class ManageEngineSdpApiAddRequestNote
{
    [JsonProperty("request_note")]
    public ManageEngineSdpApiRequestNote RequestNote { get; set; }
}
