using System.Collections.Generic;

// Count-level summary of every protection unit in the tenant.

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups
{
    /// <summary>
    /// Count-level summary of the tenant's protection units. When ErrorMessage is set, the counts
    /// should not be relied on.
    /// </summary>
    public class M365BackupProtectionUnitSummary
    {
        public int TotalUnits { get; set; }

        /// <summary>
        /// Number of protection units in each status, keyed by the API's
        /// own names (protected, protectionPending, notProtected, ...).
        /// </summary>
        public Dictionary<string, int> CountsByStatus { get; set; } = new Dictionary<string, int>();
        public Dictionary<string, int> CountsByUnitType { get; set; } = new Dictionary<string, int>();
        public string ErrorMessage { get; set; }

        public override string ToString()
        {
            // An error takes precedence over the counts, so nothing about the counts is printed.
            if (!string.IsNullOrEmpty(ErrorMessage))
            {
                return "unavailable (" + ErrorMessage + ")";
            }

            string byStatus = string.Join(", ", Format(CountsByStatus));
            string byType = string.Join(", ", Format(CountsByUnitType));
            return $"total={TotalUnits}; byStatus: {(byStatus.Length == 0 ? "<none>" : byStatus)}; byType: {(byType.Length == 0 ? "<none>" : byType)}";
        }

        /// <summary>
        /// Lazily yields "key=value" strings. This throws when enumerated if the dictionary was set
        /// to null.
        /// </summary>
        private static IEnumerable<string> Format(Dictionary<string, int> counts)
        {
            foreach (KeyValuePair<string, int> pair in counts)
            {
                yield return $"{pair.Key}={pair.Value}";
            }
        }
    }
}
