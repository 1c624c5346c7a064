using System;
using System.Collections.Generic;
using TalleRex.Providers.Base.Common;
// Outcome of the takeover flow.

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups
{
    /// <summary>
    /// Outcome of one takeover run. Succeeded, WasRefused and the follow-up flags are all derived
    /// from ErrorMessage, RefusalReason and the counts below.
    /// </summary>
    public class M365BackupTakeoverResult
    {
        /// <summary>
        /// How far the takeover progressed before stopping.
        /// </summary>
        public M365BackupTakeoverStage Stage { get; set; }
        public ExternalLog Log { get; set; } = new ExternalLog();

        /// <summary>
        /// Populated when the takeover was refused.
        /// </summary>
        public string RefusalReason { get; set; }

        /// <summary>
        /// True when the tenant was found to be read-only.
        /// </summary>
        public bool TenantIsReadOnly { get; set; }

        /// <summary>
        /// Populated when preflight found a blocking problem.
        /// </summary>
        public M365BackupPreflightResult Preflight { get; set; }
        public bool PreflightFailed { get; set; }

        /// <summary>
        /// True when another controller holds the tenant and the takeover
        /// needs the operator's confirmation.
        /// </summary>
        public bool TakeoverConfirmationRequired { get; set; }

        /// <summary>
        /// The other controller's service principal application ID, when
        /// TakeoverConfirmationRequired.
        /// </summary>
        public string ExistingControllerAppId { get; set; }

        /// <summary>
        /// The other controller's per-app status string as the backup
        /// service sent it.
        /// </summary>
        public string ExistingControllerStatus { get; set; }

        /// <summary>
        /// True when activation is not yet permitted and a later run must
        /// complete it at ActivationEffectiveDateTime.
        /// </summary>
        public bool ActivationPending { get; set; }
        public DateTime? ActivationEffectiveDateTime { get; set; }

        /// <summary>
        /// Whether the billing policy was created.
        /// </summary>
        public bool BillingPolicyCreated { get; set; }
        public string BillingPolicyApplicationId { get; set; }
        public string BillingPolicyAzureSubscriptionId { get; set; }
        public bool BillingPolicyUsable { get; set; }
        public string BackupServiceConsumer { get; set; }
        public string ServiceStatus { get; set; }
        public string DisableReason { get; set; }
        public int PoliciesActivated { get; set; }
        public int PoliciesFailed { get; set; }
        public int ProtectedUnits { get; set; }
        public int TotalUnits { get; set; }
        public string ErrorMessage { get; set; }

        /// <summary>
        /// True when the takeover ended without an error or a refusal. Does
        /// not mean every policy is healthy: check PoliciesFailed and
        /// ProtectedUnits separately.
        /// </summary>
        public bool Succeeded
        {
            // Both fields must be empty. A refusal alone, with no error, makes this false.
            get { return string.IsNullOrEmpty(ErrorMessage) && string.IsNullOrEmpty(RefusalReason); }
        }

        /// <summary>
        /// True when the takeover refused to proceed - see RefusalReason.
        /// </summary>
        public bool WasRefused
        {
            // This and Succeeded cannot both be true.
            get { return !string.IsNullOrEmpty(RefusalReason); }
        }

        /// <summary>
        /// Succeeded and verified, with the service enabled, the consumer
        /// "thirdparty", at least one protected unit and no failed policies.
        /// </summary>
        public bool IsFullyProtecting
        {
            get
            {
                // Every condition must hold. The service and consumer strings are compared
                // case-insensitively. Zero protected units fails the check, even when no policies
                // failed.
                return Succeeded &&
                    Stage == M365BackupTakeoverStage.Verified &&
                    string.Equals(ServiceStatus, "enabled", StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(BackupServiceConsumer, "thirdparty", StringComparison.OrdinalIgnoreCase) &&
                    ProtectedUnits > 0 &&
                    PoliciesFailed == 0;
            }
        }

        /// <summary>
        /// Succeeded, but not fully protecting.
        /// </summary>
        public bool NeedsFollowUp
        {
            // Any successful run that is not fully protecting needs follow-up, including one where
            // activation is merely pending.
            get { return Succeeded && !IsFullyProtecting; }
        }

        /// <summary>
        /// Succeeded, but activation is still pending and the takeover must
        /// be run again later.
        /// </summary>
        public bool MustRerunAfterGracePeriod
        {
            // Every run for which this is true also has NeedsFollowUp true, because a pending
            // activation cannot coexist with the verified, fully protecting state.
            get { return Succeeded && ActivationPending; }
        }

        public List<string> CompletedSteps { get; set; } = new List<string>();

        public override string ToString()
        {
            // The refusal and error suffixes are appended only when those fields are non-empty.
            return $"Stage={Stage} service={ServiceStatus}/{DisableReason} consumer={BackupServiceConsumer} " +
                   $"policies activated={PoliciesActivated} failed={PoliciesFailed} " +
                   $"units {ProtectedUnits}/{TotalUnits}" +
                   (WasRefused ? " REFUSED: " + RefusalReason : string.Empty) +
                   (string.IsNullOrEmpty(ErrorMessage) ? string.Empty : " error=" + ErrorMessage);
        }
    }
}
