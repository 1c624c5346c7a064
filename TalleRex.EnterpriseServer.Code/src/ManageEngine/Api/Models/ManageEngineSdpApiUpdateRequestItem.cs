/*
 * Carries the fields of a request update as JSON. Id, subject and description are plain values.
 * Urgency, status, category, subcategory, item and priority each serialize as an object with only
 * a name key, so they refer to values by name.
 */
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.ManageEngine.Api.Models;

public class ManageEngineSdpApiUpdateRequestItem
{
    [JsonProperty("id")] public long Id { get; set; }

    [JsonProperty("subject")] public string Subject { get; set; }

    [JsonProperty("description")] public string Description { get; set; }

    /// <summary>
    /// Serializes as a nested time object, not as a plain string or number.
    /// </summary>
    [JsonProperty("due_by_time")] public ManageEngineSdpApiRequestTime DueByTime { get; set; }

    [JsonProperty("urgency")] public ManageEngineSdpApiUpdateRequestReferenceItemName Urgency { get; set; }

    [JsonProperty("status")] public ManageEngineSdpApiUpdateRequestReferenceItemName Status { get; set; }

    [JsonProperty("category")] public ManageEngineSdpApiUpdateRequestReferenceItemName Category { get; set; }

    [JsonProperty("subcategory")] public ManageEngineSdpApiUpdateRequestReferenceItemName SubCategory { get; set; }

    [JsonProperty("item")] public ManageEngineSdpApiUpdateRequestReferenceItemName Item { get; set; }

    [JsonProperty("priority")] public ManageEngineSdpApiUpdateRequestReferenceItemName Priority { get; set; }
}
