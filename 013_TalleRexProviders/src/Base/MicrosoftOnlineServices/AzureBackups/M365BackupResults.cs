using System;
using TalleRex.Providers.Base.Common;

// Outcomes of the Microsoft 365 Backup operations of the provider contract that no folder
// declares. Each carries whether it succeeded, why not, and the provider's log of the steps; the
// members beyond those are the ones the enterprise server reads.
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
    }

    [Serializable]
    public class M365BackupOnboardingResult
    {
        public bool Succeeded { get; set; }

        public string ErrorMessage { get; set; }

        public ExternalLog Log { get; set; } = new ExternalLog();
    }

    [Serializable]
    public class M365BackupBillingPolicyResult
    {
        public bool Succeeded { get; set; }

        public string ErrorMessage { get; set; }

        public ExternalLog Log { get; set; } = new ExternalLog();
    }

    [Serializable]
    public class M365BackupNotificationEnrolmentResult
    {
        public bool Succeeded { get; set; }

        public string ErrorMessage { get; set; }

        public ExternalLog Log { get; set; } = new ExternalLog();
    }

    [Serializable]
    public class M365BackupPolicyChangeResult
    {
        public bool Succeeded { get; set; }

        public string ErrorMessage { get; set; }

        public ExternalLog Log { get; set; } = new ExternalLog();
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
        public AzureProtectedItem[] ProtectedItems { get; set; }
    }
}
