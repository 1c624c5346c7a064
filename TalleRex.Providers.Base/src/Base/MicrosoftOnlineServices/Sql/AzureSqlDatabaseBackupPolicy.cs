/*
 * Holds a database's backup settings in flat form: short-term retention and differential interval
 * as nullable ints, and long-term retention as duration strings. It also derives whether any
 * long-term retention is in effect.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Sql
{
    public class AzureSqlDatabaseBackupPolicy
    {
        public string DatabaseName { get; set; }
        public int? ShortTermRetentionDays { get; set; }
        public int? DiffBackupIntervalHours { get; set; }
        public string LtrWeeklyRetention { get; set; }
        public string LtrMonthlyRetention { get; set; }
        public string LtrYearlyRetention { get; set; }
        public int? LtrWeekOfYear { get; set; }

        public bool LongTermRetentionConfigured
        {
            get { return HasDuration(LtrWeeklyRetention) || HasDuration(LtrMonthlyRetention) || HasDuration(LtrYearlyRetention); }
        }

        /// <summary>
        /// Empty, whitespace, PT0S and P0D all count as no retention, so weekly PT0S with monthly
        /// P1M still reports configured.
        /// </summary>
        private static bool HasDuration(string d)
        {
            return !string.IsNullOrWhiteSpace(d) && d != "PT0S" && d != "P0D";
        }
    }
}
