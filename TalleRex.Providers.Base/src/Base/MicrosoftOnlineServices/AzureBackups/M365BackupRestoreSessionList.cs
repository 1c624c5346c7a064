using System.Collections.Generic;
using TalleRex.Providers.Base.Common;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups
{
    /// <summary>
    /// The result of listing restore sessions.
    /// </summary>
    public class M365BackupRestoreSessionList
    {
        /// <summary>
        /// Starts empty, so a failed listing still reports zero sessions.
        /// </summary>
        public List<M365BackupRestoreSession> Sessions { get; set; } = new List<M365BackupRestoreSession>();

        /// <summary>Set when the listing call failed.</summary>
        public string ErrorMessage { get; set; }
        /// <summary>
        /// MissingConsent is set separately; a failed listing does not set it.
        /// </summary>
        public bool Succeeded => string.IsNullOrEmpty(ErrorMessage);

        /// <summary>True when the listing failed for lack of admin consent.</summary>
        public bool MissingConsent { get; set; }

        /// <summary>
        /// Starts non-null so it can be written to without a check.
        /// </summary>
        public ExternalLog Log { get; set; } = new ExternalLog();

        /// <summary>
        /// A failed listing prints its error instead of a count that would read as zero sessions.
        /// </summary>
        public override string ToString() => Succeeded
            ? $"{Sessions.Count} restore session(s)"
            : $"unreadable ({ErrorMessage})";
    }
}
