/*
 * Envelope that nests the request fields under the one top-level JSON key request.
 */
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.ManageEngine.Api.Models;

public class ManageEngineSdpApiUpdateRequest
{
    [JsonProperty("request")] public ManageEngineSdpApiUpdateRequestItem Request { get; set; }
}
