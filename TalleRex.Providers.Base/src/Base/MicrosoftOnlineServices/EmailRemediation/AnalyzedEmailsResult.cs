using System.Collections.Generic;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.EmailRemediation
{
    /// <summary>
    /// Outcome of a read-only Microsoft Graph AnalyzedEmails query. Available
    /// lets the console tell "no data" apart from "nothing found".
    /// </summary>
    public class AnalyzedEmailsResult
    {
        /// <summary>
        /// False means the query could not return data, so an empty Emails list is not a "nothing
        /// found" result.
        /// </summary>
        public bool Available { get; set; }

        /// <summary>
        /// Set when the query failed for lack of a permission, letting the caller word that case
        /// separately from Error.
        /// </summary>
        public bool PermissionMissing { get; set; }

        public string Error { get; set; }

        /// <summary>
        /// Starts empty so callers can enumerate it without a null check, even when Available is
        /// false.
        /// </summary>
        public List<AnalyzedEmailRecord> Emails { get; set; } = new List<AnalyzedEmailRecord>();
    }
}
