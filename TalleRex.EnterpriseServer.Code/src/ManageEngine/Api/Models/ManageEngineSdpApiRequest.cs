/*
 * One service request record with its nested references to status, people, site, categories,
 * priority and similar objects. Reference-typed properties drop out of JSON serialized with null
 * values ignored. The value-typed Id, HasNotes and DisplayId are always written, as 0 or false
 * when unset.
 */
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.ManageEngine.Api.Models;

public class ManageEngineSdpApiRequest
{
    /// <summary>
    /// A long, so an unset Id is serialized as 0 rather than omitted.
    /// </summary>
    [JsonProperty("id")]
    public long Id { get; set; }

    [JsonProperty("subject")]
    public string? Subject { get; set; }

    [JsonProperty("description")]
    public string? Description { get; set; }

    [JsonProperty("impact_details")]
    public string ImpactDetails { get; set; }

    [JsonProperty("email_ids_to_notify")]
    public string[] EmailIdsToNotify { get; set; }

    [JsonProperty("update_reason")]
    public string UpdateReason { get; set; }
    
    /// <summary>
    /// Holds milliseconds in Value; ConvertTimestamp turns it into a DateTime and returns null for
    /// missing or non-positive values.
    /// </summary>
    [JsonProperty("due_by_time")]
    public ManageEngineSdpApiRequestTime? DueByTime { get; set; }

    [JsonProperty("status_change_comments")]
    public string? StatusChangeComments { get; set; }

    [JsonProperty("impact")]
    public ManageEngineSdpApiRequestImpact? Impact { get; set; }

    [JsonProperty("status")]
    public ManageEngineSdpApiRequestStatus? Status { get; set; }

    [JsonProperty("requester")]
    public ManageEngineSdpApiRequestUser? Requester { get; set; }

    [JsonProperty("site")]
    public ManageEngineSdpApiRequestSite? Site { get; set; }

    [JsonProperty("service_category")]
    public ManageEngineSdpApiRequestServiceCategory? ServiceCategory { get; set; }

    [JsonProperty("category")]
    public ManageEngineSdpApiRequestCategory? Category { get; set; }

    [JsonProperty("subcategory")]
    public ManageEngineSdpApiRequestSubCategory? SubCategory { get; set; }

    [JsonProperty("group")]
    public ManageEngineSdpApiRequestGroup? Group { get; set; }

    [JsonProperty("technician")]
    public ManageEngineSdpApiRequestUser? Technician { get; set; }

    [JsonProperty("priority")]
    public ManageEngineSdpApiRequestPriority? Priority { get; set; }

    [JsonProperty("item")]
    public ManageEngineSdpApiRequestItem? Item { get; set; }

    [JsonProperty("urgency")]
    public ManageEngineSdpApiRequestUrgency? Urgency { get; set; }
    
    [JsonProperty("assets")]
    public ManageEngineSdpApiRequestAssest[]? Assets { get; set; }

    /// <summary>
    /// Serialized as false when never set, and read as false when the field is absent.
    /// </summary>
    [JsonProperty("has_notes")]
    public bool HasNotes { get; set; }
    
    [JsonProperty("resolution")]
    public ManageEngineSdpApiRequestResolution? Resolution { get; set; }

    [JsonProperty("created_time")]
    public ManageEngineSdpApiRequestTime? CreatedTime { get; set; }

    [JsonProperty("last_updated_time")]
    public ManageEngineSdpApiRequestTime? LastUpdatedTime { get; set; }

    /// <summary>
    /// A long separate from Id, likewise written as 0 when unset.
    /// </summary>
    [JsonProperty("display_id")]
    public long DisplayId { get; set; }
}
