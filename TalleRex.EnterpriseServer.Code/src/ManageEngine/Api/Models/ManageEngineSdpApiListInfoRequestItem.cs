/*
 * Paging and filter settings for a list query; Page is nullable so an unset page is left out when
 * nulls are ignored.
 */
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.ManageEngine.Api.Models;

public class ManageEngineSdpApiListInfoRequestItem
{
    [JsonProperty("row_count")]
    public long RowCount { get; set; }
    
    [JsonProperty("search_criteria")]
    public ManageEngineSdpApiListInfoRequestSearchCriterion[] SearchCriteria { get; set; }
    
    [JsonProperty("page")]
    public int? Page { get; set; }
}
