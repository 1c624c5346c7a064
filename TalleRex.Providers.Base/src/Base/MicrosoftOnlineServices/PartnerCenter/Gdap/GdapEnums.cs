using System;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter.Gdap
{
    public enum DelegatedAdminRelationshipStatus
    {
        Active,
        ReadyToActivate,
        TerminatedByPartnerOnCustomer,
        TerminateInCompleteByCustomer,
        TerminatedByCustomer,
        Expired,
        ApprovalTimedOut,
        Terminationrequested,
        Terminated,
        Rejected,
        ApprovalPending,
        Terminating
    }
}
