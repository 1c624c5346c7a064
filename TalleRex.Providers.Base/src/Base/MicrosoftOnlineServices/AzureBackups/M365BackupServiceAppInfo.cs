using System;

// One entry in the tenant's backupServiceEnablement.serviceApps list:
// each service principal that manages backup for the tenant, and its
// per-entry onboarding status.

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups
{
    /// <summary>
    /// One entry in the tenant's service app list, matching the entries held in
    /// M365BackupServiceAppStatus.ServiceApps.
    /// </summary>
    public class M365BackupServiceAppInfo
    {
        public string Id { get; set; }

        /// <summary>
        /// The per-entry service app status.
        /// </summary>
        public M365BackupServiceAppStatusType Status { get; set; }

        /// <summary>
        /// The status value exactly as the service sent it. Null when the
        /// service omitted the property.
        /// </summary>
        public string RawStatus { get; set; }
        public DateTime? EffectiveDateTime { get; set; }

        /// <summary>
        /// True when the entry corresponds to this provider's own service
        /// principal.
        /// </summary>
        public bool IsOurApp { get; set; }

        public override string ToString()
        {
            // The raw service string is preferred over the enum. A null RawStatus falls back to
            // the enum name, and a null EffectiveDateTime prints "<null>". The "o" format gives a
            // round-trip ISO 8601 timestamp.
            return $"id={Id}, status={RawStatus ?? Status.ToString()}, " +
                   $"effectiveDateTime={EffectiveDateTime?.ToString("o") ?? "<null>"}, isOurApp={IsOurApp}";
        }
    }
}
