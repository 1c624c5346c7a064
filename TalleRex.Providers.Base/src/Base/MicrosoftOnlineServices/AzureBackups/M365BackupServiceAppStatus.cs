using System;
using System.Collections.Generic;
using TalleRex.Providers.Base.Common;

// Snapshot of the tenant-wide Microsoft 365 Backup onboarding status:
// the overall service state plus the per-app status for every service
// principal listed in backupServiceEnablement.serviceApps.

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups
{
    /// <summary>
    /// Tenant-wide onboarding snapshot. ServiceApps starts empty and is never null on a fresh
    /// instance. The takeover fields are meaningful only when TakeoverRequired is true.
    /// </summary>
    public class M365BackupServiceAppStatus
    {
        /// <summary>
        /// Application ID of the backup service principal the status was
        /// looked up for.
        /// </summary>
        public string ServiceAppId { get; set; }

        /// <summary>
        /// Overall backup service enablement state for the whole tenant.
        /// </summary>
        public M365BackupServiceAppStatusType Status { get; set; }

        /// <summary>
        /// When Status last transitioned, if the service reported one.
        /// </summary>
        public DateTime? EffectiveDateTime { get; set; }

        /// <summary>
        /// Populated when the service reports a failure.
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// The tenant GUID the record belongs to. Null when the record did
        /// not carry one.
        /// </summary>
        public string TenantId { get; set; }

        /// <summary>
        /// Raw backup service status value, exactly as the service sent it.
        /// Null when the record did not carry one.
        /// </summary>
        public string BackupServiceStatus { get; set; }

        /// <summary>
        /// True when another application holds backup control of the tenant.
        /// </summary>
        public bool TakeoverRequired { get; set; }

        /// <summary>
        /// True when activation must wait for the operator's confirmation.
        /// </summary>
        public bool ActivationBlockedPendingConfirmation { get; set; }

        /// <summary>
        /// The other controller's service principal application ID, when
        /// takeover is required. Null otherwise.
        /// </summary>
        public string ExistingControllerAppId { get; set; }

        /// <summary>
        /// The other controller's per-app status string, exactly as the
        /// service sent it. Null when takeover is not required.
        /// </summary>
        public string ExistingControllerStatus { get; set; }

        /// <summary>
        /// When the other controller's grace period ends. Null when
        /// takeover is not required.
        /// </summary>
        public DateTime? GracePeriodEndDateTime { get; set; }

        /// <summary>
        /// When the other controller's billing exposure ends. Null when
        /// takeover is not required.
        /// </summary>
        public DateTime? BillingExposureEndDateTime { get; set; }

        /// <summary>
        /// Every service principal in backupServiceEnablement.serviceApps.
        /// </summary>
        public List<M365BackupServiceAppInfo> ServiceApps { get; set; } = new List<M365BackupServiceAppInfo>();
        /// <summary>
        /// Log is created up front, so callers can append to it without a null check.
        /// </summary>
        public ExternalLog Log { get; set; } = new ExternalLog();
    }
}
