using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Providers.Base.Common;

// Operational snapshot of a Microsoft 365 Backup restore of one workload.

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups
{
    /// <summary>
    /// Operational snapshot of one workload's restore. The status flags below derive from the
    /// artifact counts and ErrorMessage, not from Status alone, apart from the draft check.
    /// </summary>
    public class M365BackupRestoreSession
    {
        public string SessionId { get; set; }
        public string Workload { get; set; }

        /// <summary>
        /// Lifecycle state as the service reports it, e.g. draft, active,
        /// completing, completed, failed.
        /// </summary>
        public string Status { get; set; }
        public DateTime? CreatedDateTime { get; set; }
        public DateTime? CompletionDateTime { get; set; }
        public string CreatedByApplication { get; set; }
        public string CreatedByUser { get; set; }

        /// <summary>
        /// Artifact counts for the session.
        /// </summary>
        public int TotalArtifacts { get; set; }
        public int CompletedArtifacts { get; set; }
        public int InProgressArtifacts { get; set; }
        public int FailedArtifacts { get; set; }

        /// <summary>
        /// Whether the session requests activation.
        /// </summary>
        public bool ActivationRequested { get; set; }

        /// <summary>
        /// The failure reason surfaced on the session record itself.
        /// Null when the session carried no error.
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Whether the session completed without surfacing an error.
        /// </summary>
        public bool Succeeded
        {
            // Only ErrorMessage decides this. A session with failed artifacts but no session-level
            // error still reads as succeeded.
            get { return string.IsNullOrEmpty(ErrorMessage); }
        }

        /// <summary>
        /// Still being set up rather than running.
        /// </summary>
        public bool IsDraft
        {
            get { return string.Equals(Status, "draft", StringComparison.OrdinalIgnoreCase); }
        }

        /// <summary>
        /// The session carried no error, is not a draft, and every artifact
        /// has completed with none failed.
        /// </summary>
        public bool IsComplete
        {
            // TotalArtifacts > 0 keeps a session with no artifacts from counting as complete,
            // since 0 == 0 would otherwise pass.
            get { return Succeeded && !IsDraft && TotalArtifacts > 0 && CompletedArtifacts == TotalArtifacts && FailedArtifacts == 0; }
        }

        public bool IsInProgress
        {
            // A session with failed artifacts and nothing in progress still reads as in progress
            // while CompletedArtifacts < TotalArtifacts. A session with zero artifacts and none in
            // progress reads as neither complete nor in progress.
            get { return !IsDraft && !IsComplete && (InProgressArtifacts > 0 || CompletedArtifacts < TotalArtifacts); }
        }

        /// <summary>
        /// Percentage of the restore that has finalised (completed or
        /// failed), 0 to 100. Reads 0 when the session has no artifacts.
        /// </summary>
        public int PercentComplete
        {
            get
            {
                // Failed artifacts count toward progress. For example, 7 completed and 1 failed of
                // 12 gives 800 / 12 = 66.67, which rounds to 67. A midpoint such as 12.5 rounds to
                // 13. Counts that exceed the total can push this above 100.
                return TotalArtifacts > 0
                    ? (int)Math.Round((CompletedArtifacts + FailedArtifacts) * 100.0 / TotalArtifacts, MidpointRounding.AwayFromZero)
                    : 0;
            }
        }

        /// <summary>
        /// The artifacts that failed, each carrying its own error.
        /// </summary>
        public List<M365BackupRestoreArtifact> FailedArtifactDetails
        {
            // Filters on each artifact's own Status, so the result can disagree with
            // FailedArtifacts. This throws if Artifacts has been set to null.
            get { return Artifacts.Where(a => a.Failed).ToList(); }
        }

        public List<M365BackupRestoreArtifact> Artifacts { get; set; } = new List<M365BackupRestoreArtifact>();
        public ExternalLog Log { get; set; } = new ExternalLog();

        public override string ToString()
        {
            return $"{Workload} restore {SessionId} [{Status}] " +
                   $"total={TotalArtifacts} completed={CompletedArtifacts} inProgress={InProgressArtifacts} " +
                   $"failed={FailedArtifacts}" +
                   (string.IsNullOrEmpty(ErrorMessage) ? string.Empty : " error=" + ErrorMessage);
        }
    }
}
