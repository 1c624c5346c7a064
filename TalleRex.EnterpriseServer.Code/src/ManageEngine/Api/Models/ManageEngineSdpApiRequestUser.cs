/*
 * Person reference used for both a request's Requester and its Technician. IsTechnician reads as
 * false when the field is absent, and every other property is a nullable string.
 */
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.ManageEngine.Api.Models;

public class ManageEngineSdpApiRequestUser
{
    [JsonProperty("id")]
    public string Id { get; set; }
    
    [JsonProperty("email_id")]
    public string EmailId { get; set; }

    [JsonProperty("is_technician")]
    public bool IsTechnician { get; set; }
    
    [JsonProperty("last_name")]
    public string LastName { get; set; }

    [JsonProperty("user_scope")]
    public string UserScope { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("first_name")]
    public string FirstName { get; set; }
}
