using Newtonsoft.Json;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Sql
{
    /// <summary>
    /// Long-term retention (LTR / weekly backup) policy from ARM ... /backupLongTermRetentionPolicies/default
    /// </summary>
    public class AzureSqlLongTermRetentionPolicy
    {
        /// <summary>
        /// The payload sits under "properties".
        /// </summary>
        [JsonProperty("properties")]
        public AzureSqlLongTermRetentionProperties Properties { get; set; }
    }

    /// <summary>
    /// Both "PT0S" and a missing value mean a retention period is off.
    /// </summary>
    public class AzureSqlLongTermRetentionProperties
    {
        /// <summary>ISO 8601 duration, e.g. P1M; PT0S if disabled</summary>
        [JsonProperty("weeklyRetention")]
        public string WeeklyRetention { get; set; }

        /// <summary>ISO 8601 duration; PT0S if disabled</summary>
        [JsonProperty("monthlyRetention")]
        public string MonthlyRetention { get; set; }

        /// <summary>ISO 8601 duration; PT0S if disabled</summary>
        [JsonProperty("yearlyRetention")]
        public string YearlyRetention { get; set; }

        /// <summary>
        /// Nullable, because it is absent when no yearly retention is set.
        /// </summary>
        [JsonProperty("weekOfYear")]
        public int? WeekOfYear { get; set; }
    }
}
