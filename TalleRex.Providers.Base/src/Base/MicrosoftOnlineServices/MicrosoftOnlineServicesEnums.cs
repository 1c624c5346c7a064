using System;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices
{
    public enum AdminRelationshipRequestAction
    {
        TerminateRequest,
        ApproveRequest
    }

    public enum MosSubscriptionState
    {
        Started,
        Suspended,
        Inactive,
        Active,
        Enabled,
        Deleted,
        Disabled,
        Succeeded,
        Processing,
        Pending,
        Canceled,
        Warning
    }

    public enum SubscriptionStateAction
    {
        SetQuantity,
        SetActiveState,
        SetInactiveState,
        DontChangeState,
        AddSuspension,
        RemoveSuspension,
        Resume,
        NoAction,
        Suspend,
        SuspendPlan,
        ResumePlan,
        None,
        NoChange,
        Activate,
        Disable,
        Delete,
        Unsuspend,
        Change,
        Resumed,
        Suspended,
        EnableRenew,
        Deactivate,
        SetQuantityOnly,
        DeleteAddOnSubscription,
        Reactivate,
        Update,
        EnableAutoRenew,
        DisableAutoRenew,
        Nothing,
        // SubscriptionQuantityService's names: cancel the subscription; resume (enable) its auto-renewal.
        Cancel,
        ResumeAutoRenew = EnableAutoRenew
    }
}

// Named by its callers in this namespace.
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    public enum RiskySignInRiskState
    {
    }

    public enum UserMfaStateEnum
    {
        Enforced,
        Disabled,
        Enabled
    }
}

// Named by its callers in this namespace.
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.WindowsDefenderATP
{
    public enum WindowsDefenderRecommendationStatusEnum
    {
        Active
    }
}
