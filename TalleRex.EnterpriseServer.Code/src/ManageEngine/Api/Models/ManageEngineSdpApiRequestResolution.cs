/*
 * Holds resolution text that Newtonsoft.Json writes under the single key content.
 */
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.ManageEngine.Api.Models;

public class ManageEngineSdpApiRequestResolution
{
    [JsonProperty("content")] public string Content { get; set; }
}
