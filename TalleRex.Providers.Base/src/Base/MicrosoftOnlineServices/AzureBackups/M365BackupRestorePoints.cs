using System;
using System.Collections.Generic;
using TalleRex.Providers.Base.Common;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups
{
    /// <summary>
    /// Restore points found for a customer's protected Microsoft 365 units in a search window.
    /// </summary>
    public class M365BackupRestorePointSearch
    {
        /// <summary>
        /// Only the SearchResponseId and the window are kept here; the search request itself is
        /// not.
        /// </summary>
        public string SearchResponseId { get; set; }

        /// <summary>
        /// These bounds are reported as given; nothing here checks that start is before end.
        /// </summary>
        public DateTime SearchStartDateTime { get; set; }
        public DateTime SearchEndDateTime { get; set; }

        /// <summary>The requested search Preference, distinct from what each restore point then reports in Tags.</summary>
        public string Preference { get; set; }

        /// <summary>
        /// Both lists start empty, so the counts in AllUnitsCovered and ToString are safe.
        /// </summary>
        public List<M365BackupRestorePoint> RestorePoints { get; set; } = new List<M365BackupRestorePoint>();

        /// <summary>
        /// Protection units that returned no restore point in the window.
        /// </summary>
        public List<string> UnitsWithoutRestorePoints { get; set; } = new List<string>();

        /// <summary>
        /// Any non-empty message marks the search as failed.
        /// </summary>
        public string ErrorMessage { get; set; }
        public bool Succeeded => string.IsNullOrEmpty(ErrorMessage);
        /// <summary>True when the search succeeded, found restore points, and no unit came back without one.</summary>
        public bool AllUnitsCovered => Succeeded && RestorePoints.Count > 0 && UnitsWithoutRestorePoints.Count == 0;

        /// <summary>
        /// Starts non-null so it can be written to without a check.
        /// </summary>
        public ExternalLog Log { get; set; } = new ExternalLog();

        public override string ToString() =>
            $"{RestorePoints.Count} restore point(s), {UnitsWithoutRestorePoints.Count} unit(s) with none, " +
            $"{SearchStartDateTime:u}..{SearchEndDateTime:u} ({Preference})";
    }

    /// <summary>
    /// One restore point: when a unit was protected, and until when it can be restored.
    /// </summary>
    public class M365BackupRestorePoint
    {
        /// <summary>
        /// Ties the point back to its unit and policy, by the ids the service returned.
        /// </summary>
        public string Id { get; set; }
        public string ProtectionUnitId { get; set; }
        public string PolicyId { get; set; }

        /// <summary>
        /// Count of items in the protected unit at protection time, where reported.
        /// </summary>
        public int? ArtifactHitCount { get; set; }

        /// <summary>
        /// Either date may be missing; ToString then prints an empty value.
        /// </summary>
        public DateTime? ProtectionDateTime { get; set; }
        public DateTime? ExpirationDateTime { get; set; }

        /// <summary>Raw tag string.</summary>
        public string Tags { get; set; }

        /// <summary>
        /// Prints the unit id, not a display name.
        /// </summary>
        public override string ToString() =>
            $"{ProtectionUnitId}: {ProtectionDateTime:u} (expires {ExpirationDateTime:u})";
    }
}
