// Enums that no folder declares; their members are the ones their callers name.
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
