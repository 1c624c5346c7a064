/*
 * Wraps the "value" array of workspaces returned by a list call.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi.LogAnalytics
{
    public class WorkspaceListResult
    {
        [JsonProperty("value")]
        
        public Workspace[] Workspaces { get; set; }
    }
}
