using System;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups
{
    public enum M365BackupRegressionKind
    {
        UnitsStuckEnrolling,
        ControllershipLost,
        ServiceDisabled,
        ProtectionCollapsed,
        PolicyDisappeared,
        BillingNotBound,
        UnitsOffboarding,
        BillingProfileInvalid,
        PolicyInactive,
        CoverageDrift,
        OurAppRemoved,
        AppListRemoved,
        BackupProductRemoved,
        ServicePrincipalDeactivated,
        MissingConsent
    }

    public enum M365BackupRegressionSeverity
    {
        Critical,
        Warning,
        Ok,
        Info
    }

    public enum M365BackupServiceAppStatusType
    {
        ActiveSpOurs,
        Unknown,
        PendingActivation,
        Failed,
        TenantIsReadOnly,
        IsOurAppWithoutPermission,
        ControllerRegisteredPendingActive,
        NotConsented
    }

    public enum M365BackupTakeoverStage
    {
        Verified,
        Unknown,
        Preflight,
        ControllerActivated,
        BillingPolicyReady,
        ServiceEnabled,
        PoliciesActivated
    }
}
