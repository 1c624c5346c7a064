/*
 * Refers to a value by name only, through one JSON key, name.
 */
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.ManageEngine.Api.Models;

public class ManageEngineSdpApiUpdateRequestReferenceItemName
{
    [JsonProperty("name")] public string Name { get; set; }
}
