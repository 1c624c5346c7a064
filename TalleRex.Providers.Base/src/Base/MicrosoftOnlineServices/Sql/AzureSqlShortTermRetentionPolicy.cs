/*
 * Newtonsoft.Json shape for a short-term retention policy response, whose "properties" object
 * carries the retention days and the differential backup interval.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Sql
{
    /// <summary>
    /// Short-term (PITR) retention policy from ARM GET .../backupShortTermRetentionPolicies/default
    /// </summary>
    public class AzureSqlShortTermRetentionPolicy
    {
        [JsonProperty("properties")]
        public AzureSqlShortTermRetentionProperties Properties { get; set; }
    }

    public class AzureSqlShortTermRetentionProperties
    {
        /// <summary>
        /// Both values are nullable, so a field absent from the JSON stays null instead of 0.
        /// </summary>
        [JsonProperty("retentionDays")]
        public int? RetentionDays { get; set; }

        [JsonProperty("diffBackupIntervalInHours")]
        public int? DiffBackupIntervalInHours { get; set; }
    }
}
