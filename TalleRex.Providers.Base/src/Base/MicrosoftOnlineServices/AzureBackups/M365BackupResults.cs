using System;
using TalleRex.Providers.Base.Common;

// Outcomes of the Microsoft 365 Backup operations of the provider contract. Each carries whether it
// succeeded, why not, and the provider's log of the steps; the members beyond those are the ones the
// enterprise server reads.
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups
{
    [Serializable]
    public class M365BackupPreflightResult
    {
        public bool Succeeded { get; set; }

        public string ErrorMessage { get; set; }

        public ExternalLog Log { get; set; } = new ExternalLog();

        /// <summary>False when the tenant state blocks onboarding.</summary>
        public bool CanProceed { get; set; }

        /// <summary>
        /// The pre-flight's outcome in one line (MicrosoftOnlineServicesController.RunM365BackupTakeover records it as the refusal reason):
        /// the provider's message when it gave one.
        /// </summary>
        public string Describe() =>
            !string.IsNullOrWhiteSpace(ErrorMessage) ? ErrorMessage
            : CanProceed ? "The tenant can be onboarded to Microsoft 365 Backup."
            : "The tenant's state blocks Microsoft 365 Backup onboarding.";
    }

    [Serializable]
    public class M365BackupOnboardingResult
    {
        public bool Succeeded { get; set; }

        public string ErrorMessage { get; set; }

        public ExternalLog Log { get; set; } = new ExternalLog();

        // What the tenant's backup service reads after the call (the members the
        // enterprise server logs and checks).
        public string ServiceStatusAfter { get; set; }

        public string DisableReasonAfter { get; set; }

        public string BackupServiceConsumerAfter { get; set; }

        /// <summary>True when the service now bills to the provider's own billing policy.</summary>
        public bool BillingBoundToUs { get; set; }

        public int ActivatedCount { get; set; }

        public int InFlightCount { get; set; }

        public int FailedCount { get; set; }
    }

    [Serializable]
    public class M365BackupBillingPolicyResult
    {
        public bool Succeeded { get; set; }

        public string ErrorMessage { get; set; }

        public ExternalLog Log { get; set; } = new ExternalLog();

        /// <summary>True when the call created the policy rather than finding it.</summary>
        public bool Created { get; set; }

        /// <summary>The provider's own billing policy in the tenant; null when there is none.</summary>
        public M365BackupBillingPolicy OurPolicy { get; set; }
    }

    [Serializable]
    public class M365BackupNotificationEnrolmentResult
    {
        public bool Succeeded { get; set; }

        public string ErrorMessage { get; set; }

        public ExternalLog Log { get; set; } = new ExternalLog();

        /// <summary>The address the result refers to.</summary>
        public string Email { get; set; }

        public bool AlreadyEnrolled { get; set; }

        public string[] Recipients { get; set; } = Array.Empty<string>();
    }

    [Serializable]
    public class M365BackupPolicyChangeResult
    {
        public bool Succeeded { get; set; }

        public string ErrorMessage { get; set; }

        public ExternalLog Log { get; set; } = new ExternalLog();

        /// <summary>Each protection-unit change the call asked for, with Graph's answer.</summary>
        public System.Collections.Generic.List<M365BackupUnitChange> UnitChanges { get; set; } = new System.Collections.Generic.List<M365BackupUnitChange>();

        /// <summary>The unit changes Graph rejected inside a successful response.</summary>
        public int FailedUnitCount => UnitChanges?.FindAll(change => !change.Succeeded).Count ?? 0;
    }

    /// <summary>The outcome of creating, changing or deleting a policy's inclusion rule.</summary>
    [Serializable]
    public class M365BackupRuleResult
    {
        public bool Succeeded { get; set; }

        public string ErrorMessage { get; set; }

        public ExternalLog Log { get; set; } = new ExternalLog();

        public string Workload { get; set; }

        public string PolicyId { get; set; }
    }

    /// <summary>The backup (protected items) a vault holds for a tenant; AzureDataProvider.SaveBackupPackage rates and stores each item.</summary>
    [Serializable]
    public class AzureBackupPackage
    {
        public System.Collections.Generic.List<AzureProtectedItem> ProtectedItems { get; set; } = new System.Collections.Generic.List<AzureProtectedItem>();

        public bool Success { get; set; }

        public ExternalLog Log { get; set; } = new ExternalLog();
    }

    /// <summary>A Microsoft 365 Backup billing policy (the Azure subscription the tenant's backup bills to).</summary>
    [Serializable]
    public class M365BackupBillingPolicy
    {
        public string ApplicationId { get; set; }

        public string AzureSubscriptionId { get; set; }

        public string ResourceGroup { get; set; }

        public string AzureRegion { get; set; }

        public bool IsActivated { get; set; }

        public string SubscriptionState { get; set; }

        public bool IsUsableForBackup { get; set; }

        public override string ToString() => $"{ApplicationId} ({AzureSubscriptionId}/{ResourceGroup}/{AzureRegion}, activated={IsActivated}, state={SubscriptionState})";
    }

    /// <summary>One protection-unit change of a policy change, with Graph's answer.</summary>
    [Serializable]
    public class M365BackupUnitChange
    {
        public string UnitId { get; set; }

        public bool Succeeded { get; set; }

        public string ErrorMessage { get; set; }
    }
}
