namespace TalleRex.EnterpriseServer.Base.SchedulingInvitations
{
    /// <summary>
    /// Values 0 to 5 match BookMeetingStatus. Expired = 6 exists only here, so a conversion between
    /// the two has no target for it.
    /// </summary>
    public enum SchedulingInvitationStatus
    {
        Pending      = 0,
        Opened       = 1,
        Scheduled    = 2,
        Rescheduled  = 3,
        Cancelled    = 4,
        Completed    = 5,
        Expired      = 6,
        // Named by the scheduling run guard and the invitation pages; no BookMeetingStatus counterpart.
        InProgress   = 7,
        Confirmed    = 8,
        PendingApproval = 9,
        Accessed     = 10
    }
}
