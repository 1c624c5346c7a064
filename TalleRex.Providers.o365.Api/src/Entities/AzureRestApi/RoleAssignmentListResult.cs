/*
 * Holds one page of role assignments from the JSON "value" array, with the "nextLink" paging
 * string.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi
{
    public class RoleAssignmentListResult
    {
        [JsonProperty("nextLink")]
        public string NextLink { get; set; }
        [JsonProperty("value")]
        public RoleAssignment[] RoleAssignments { get; set; }
    }
}
