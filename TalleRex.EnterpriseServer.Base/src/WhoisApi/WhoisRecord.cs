/*
 * Binds a WHOIS record JSON object: raw and normalized created, updated and expiry date strings,
 * the registrar name, a data error field and nested registry data. Every member may be null.
 * WhoisApiClientMainRecord reads only the raw dates and the registrar name, using RegistryData
 * when a raw date is null.
 */
using Newtonsoft.Json;
namespace TalleRex.EnterpriseServer.Base.WhoisApi;

#nullable enable

public class WhoisRecord
{
    [JsonProperty("createdDate")]
    public string? CreatedDate { get; set; }
    [JsonProperty("updatedDate")]
    public string? UpdatedDate { get; set; }
    [JsonProperty("expiresDate")]
    public string? ExpiresDate { get; set; }
    [JsonProperty("registrarName")]
    public string? RegistrarName { get; set; }
    [JsonProperty("createdDateNormalized")]
    public string? CreatedDateNormalized { get; set; }
    [JsonProperty("updatedDateNormalized")]
    public string? UpdatedDateNormalized { get; set; }
    [JsonProperty("expiresDateNormalized")]
    public string? ExpiresDateNormalized { get; set; }
    [JsonProperty("dataError")]
    public string? DataError { get; set; }
    [JsonProperty("registryData")]
    public WhoisRegistryData? RegistryData { get; set; }
}
