using System;

// One artifact within a restore session, each with its own status and,
// on failure, its own error.

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups
{
    /// <summary>
    /// One artifact within a restore session. Status is compared case-insensitively against
    /// "succeeded" and "failed". Any other value makes both Succeeded and Failed false.
    /// </summary>
    public class M365BackupRestoreArtifact
    {
        public string Id { get; set; }
        public string Status { get; set; }
        public string DestinationType { get; set; }
        public string RestorePointId { get; set; }
        public DateTime? RestorePointDateTime { get; set; }
        public DateTime? StartDateTime { get; set; }
        public DateTime? CompletionDateTime { get; set; }

        /// <summary>
        /// The live site the content was restored into.
        /// </summary>
        public string RestoredSiteWebUrl { get; set; }
        public string RestoredSiteName { get; set; }
        public string RestoredFolderId { get; set; }

        /// <summary>
        /// Only populated when the artifact failed.
        /// </summary>
        public string ErrorCode { get; set; }
        public string ErrorMessage { get; set; }

        public bool Succeeded
        {
            get { return string.Equals(Status, "succeeded", StringComparison.OrdinalIgnoreCase); }
        }

        public bool Failed
        {
            get { return string.Equals(Status, "failed", StringComparison.OrdinalIgnoreCase); }
        }

        public override string ToString()
        {
            // The error suffix keys off Failed, not off whether ErrorCode is present. A failed
            // artifact with no code prints "error=: " followed by the message.
            return $"{Id} [{Status}] -> {DestinationType}" +
                   (string.IsNullOrEmpty(RestoredSiteWebUrl) ? string.Empty : " at " + RestoredSiteWebUrl) +
                   (Failed ? " error=" + ErrorCode + ": " + ErrorMessage : string.Empty);
        }
    }
}
