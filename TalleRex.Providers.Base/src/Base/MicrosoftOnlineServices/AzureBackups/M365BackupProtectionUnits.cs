using System;
using System.Collections.Generic;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups
{
    /// <summary>
    /// A policy's protection units, with each unit's display name resolved by the service.
    /// </summary>
    public class M365BackupProtectionUnitList
    {
        /// <summary>
        /// Starts empty; when the read fails, use ErrorMessage to tell that apart from a genuinely
        /// empty list.
        /// </summary>
        public List<M365BackupProtectionUnit> Units { get; set; } = new List<M365BackupProtectionUnit>();

        /// <summary>Set when the unit list could not be read at all, as distinct from being genuinely empty.</summary>
        public string ErrorMessage { get; set; }
        /// <summary>
        /// Name-resolution problems go in NameResolutionMessage and leave Succeeded true.
        /// </summary>
        public bool Succeeded => string.IsNullOrEmpty(ErrorMessage);

        /// <summary>The policy these units belong to. Null for an unscoped read.</summary>
        public string PolicyId { get; set; }
        /// <summary>
        /// Copied onto each unit as well; nothing here forces the two to match.
        /// </summary>
        public string Workload { get; set; }

        /// <summary>Set when the unit list was read but display names could not be resolved.</summary>
        public string NameResolutionMessage { get; set; }

        /// <summary>Units a restore can currently target.</summary>
        public int RestorableCount => Units.FindAll(u => u.IsRestorable).Count;
    }

    /// <summary>
    /// One unit of a policy, with the name the service resolved for it where it could.
    /// </summary>
    public class M365BackupProtectionUnit
    {
        /// <summary>
        /// Label falls back to this id only when the name, address and resource id are all missing.
        /// </summary>
        public string Id { get; set; }
        public string PolicyId { get; set; }
        public string Workload { get; set; }

        /// <summary>protected, protectRequested, offboardRequested, offboarded ...</summary>
        public string Status { get; set; }

        /// <summary>"inclusion" = arrived via a dynamic rule; "manual" = hand-added.</summary>
        public string ProtectionSources { get; set; }

        /// <summary>
        /// The underlying resource id (a mailbox, drive or site guid).
        /// </summary>
        public string ResourceId { get; set; }

        /// <summary>The display name the service resolved for the unit.</summary>
        public string DisplayName { get; set; }

        /// <summary>The drive or site's own url, when the resource is one. Empty for a mailbox, whose identity is ResourceId alone.</summary>
        public string Address { get; set; }

        /// <summary>
        /// Null when the service did not report it.
        /// </summary>
        public DateTime? CreatedDateTime { get; set; }

        /// <summary>Set when the name could not be resolved.</summary>
        public string ErrorCode { get; set; }
        /// <summary>
        /// Unit-level name error, separate from the list-level NameResolutionMessage.
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Exact status match, ignoring case; protectRequested and offboarding units are not
        /// protected.
        /// </summary>
        public bool IsProtected => string.Equals(Status, "protected", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// A unit can be restored when it is protected.
        /// </summary>
        public bool IsRestorable => IsProtected;

        /// <summary>The display name when there is one, else the address, else the resource id, else the id.</summary>
        public string Label =>
            !string.IsNullOrEmpty(DisplayName) ? DisplayName
            : !string.IsNullOrEmpty(Address) ? Address
            : ResourceId ?? Id;

        /// <summary>
        /// Shows the Label fallback together with the raw Id, so a unit with no name can still be
        /// traced.
        /// </summary>
        public override string ToString() => $"{Workload} {Label} [{Status}] ({Id})";
    }
}
