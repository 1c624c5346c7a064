/*
 * Maps a JSON list of Log Analytics tables onto classes. The "value" array becomes Items, and each
 * item carries an id, a name and a properties block of retention, plan and provisioning settings,
 * all bound by their JsonProperty names.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.LogAnalytics
{
    public class AzureLogAnalyticsTables
    {
        [JsonProperty("value")]
        public AzureLogAnalyticsTableItem[] Items { get; set; }
    }

    public class AzureLogAnalyticsTableItem
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("properties")]
        public AzureLogAnalyticsTableProperties Properties { get; set; }
    }

    public class AzureLogAnalyticsTableProperties
    {
        /// <summary>
        /// Retention values are nullable, so absent keys stay null rather than 0. The AsDefault
        /// flags are separate, so a RetentionInDays of 30 does not by itself say whether 30 came
        /// from a default.
        /// </summary>
        [JsonProperty("retentionInDays")]
        public int? RetentionInDays { get; set; }

        [JsonProperty("totalRetentionInDays")]
        public int? TotalRetentionInDays { get; set; }

        [JsonProperty("archiveRetentionInDays")]
        public int? ArchiveRetentionInDays { get; set; }

        [JsonProperty("retentionInDaysAsDefault")]
        public bool? RetentionInDaysAsDefault { get; set; }

        [JsonProperty("totalRetentionInDaysAsDefault")]
        public bool? TotalRetentionInDaysAsDefault { get; set; }

        [JsonProperty("plan")]
        public string Plan { get; set; }

        /// <summary>
        /// Kept as text with no date parsing here, so any format checks fall to whoever reads it.
        /// </summary>
        [JsonProperty("lastPlanModifiedDate")]
        public string LastPlanModifiedDate { get; set; }

        [JsonProperty("provisioningState")]
        public string ProvisioningState { get; set; }
    }
}
