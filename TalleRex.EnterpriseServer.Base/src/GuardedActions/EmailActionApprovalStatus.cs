namespace TalleRex.EnterpriseServer.Base.GuardedActions
{
    /// <summary>
    /// Stored as a byte and numbered from 1. The names were changed but the numbers were kept, so
    /// stored rows keep the same number under a new name.
    /// </summary>
    public enum EmailActionApprovalStatus : byte
    {
        Pending = 1,   // was Created
        Approved = 2,  // was SentForApproval
        Declined = 3,  // was Rejected
        Expired = 4,   // was Cancelled
        Consumed = 5   // was Approved
    }
}
