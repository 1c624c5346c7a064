/*
 * One filter term: field, condition and values to match; any of these left null drops out of JSON
 * serialized with null values ignored.
 */
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.ManageEngine.Api.Models;

public class ManageEngineSdpApiListInfoRequestSearchCriterion
{
    [JsonProperty("field")]
    public string Field { get; set; }
    
    [JsonProperty("condition")]
    public string Condition { get; set; }
    
    [JsonProperty("values")]
    public string[] Values { get; set; }
    
    [JsonProperty("logical_operator")]
    public string? LogicalOperator { get; set; }
}
