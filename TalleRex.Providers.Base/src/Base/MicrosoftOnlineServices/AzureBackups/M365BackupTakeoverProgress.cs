using System;
using System.Collections.Generic;

// The caller's record of where its most recent takeover stands.

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups
{
    /// <summary>
    /// A caller-kept record of takeover progress, used to decide whether a later run must resume or
    /// activate.
    /// </summary>
    public class M365BackupTakeoverProgress
    {
        /// <summary>
        /// The last stage the caller reports having completed.
        /// </summary>
        public M365BackupTakeoverStage Stage { get; set; }

        /// <summary>
        /// The outcome the last takeover run produced.
        /// </summary>
        public string LastOutcome { get; set; }

        /// <summary>
        /// Populated alongside LastOutcome on a failure.
        /// </summary>
        public string LastError { get; set; }
        /// <summary>
        /// Printed with the "u" format, which renders the value as-is with a trailing Z. It should
        /// therefore hold UTC, as the name implies.
        /// </summary>
        public DateTime LastRunDateTimeUtc { get; set; }

        /// <summary>
        /// The stages completed as of LastOutcome.
        /// </summary>
        public List<string> CompletedSteps { get; set; } = new List<string>();

        /// <summary>
        /// True when the takeover stopped waiting for activation to be
        /// permitted.
        /// </summary>
        public bool ActivationPending { get; set; }

        /// <summary>
        /// When the pending activation becomes due. Null when no activation
        /// is pending.
        /// </summary>
        public DateTime? ActivationEffectiveDateTimeUtc { get; set; }
        public string SubscriptionId { get; set; }
        public string ResourceGroup { get; set; }
        public string Region { get; set; }

        /// <summary>
        /// How many takeover runs have been recorded, including the first.
        /// </summary>
        public int RunCount { get; set; }

        /// <summary>
        /// True when this record was reconstructed from the tenant's state
        /// rather than copied from a record a caller previously wrote.
        /// </summary>
        public bool DerivedFromTenant { get; set; }

        /// <summary>
        /// When a resume was last attempted. Null until one has been.
        /// </summary>
        public DateTime? LastResumeAttemptDateTimeUtc { get; set; }

        /// <summary>
        /// True when the takeover has started but is neither verified nor
        /// refused.
        /// </summary>
        public bool NeedsResume
        {
            // An Unknown stage means nothing has started. "Refused" is matched case-insensitively
            // against LastOutcome. Any other outcome at a non-final stage, including a failure,
            // still needs a resume.
            get { return Stage != M365BackupTakeoverStage.Verified && Stage != M365BackupTakeoverStage.Unknown && !string.Equals(LastOutcome, "Refused", StringComparison.OrdinalIgnoreCase); }
        }

        /// <summary>
        /// True when activation is pending and its effective time has
        /// already passed.
        /// </summary>
        public bool ActivationDue
        {
            get
            {
                // Evaluated against the current clock on every read, so the result can flip from
                // false to true over time without any field changing. Comparing with UtcNow
                // assumes the stored time is UTC.
                return ActivationPending && ActivationEffectiveDateTimeUtc.HasValue && ActivationEffectiveDateTimeUtc.Value <= DateTime.UtcNow;
            }
        }

        public override string ToString()
        {
            return $"{Stage} ({LastOutcome}) at {LastRunDateTimeUtc:u}, runs={RunCount}" +
                   (string.IsNullOrEmpty(LastError) ? string.Empty : ", error=" + LastError);
        }
    }
}
