/*
 * Holds a workspace's primary and secondary shared keys under the JSON names shown.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.AzureRestApi.LogAnalytics
{
    public class WorkspaceSharedKeys
    {
        [JsonProperty("primarySharedKey")]
        public string PrimarySharedKey { get; set; }

        [JsonProperty("secondarySharedKey")]
        public string SecondarySharedKey { get; set; }
    }
}
