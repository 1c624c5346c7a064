/*
 * Paging state returned with a list; HasMoreRows is false when the field is absent, which a paging
 * loop would read as the last page.
 */
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.ManageEngine.Api.Models;

public class ManageEngineSdpApiListInfo
{
    [JsonProperty("has_more_rows")]
    public bool HasMoreRows { get; set; }

    [JsonProperty("start_index")]
    public int StartIndex { get; set; }

    [JsonProperty("page")]
    public int Page { get; set; }

    [JsonProperty("row_count")]
    public int RowCount { get; set; }
}
