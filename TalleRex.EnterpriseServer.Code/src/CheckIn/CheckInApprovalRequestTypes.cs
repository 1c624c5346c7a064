namespace TalleRex.EnterpriseServer.Code.CheckIn
{
    /// <summary>
    /// RequestType of CheckInApprovalRequests: 0 the daily requests (grouped by DailyGroupId), 1 the weekly
    /// overtime requests (grouped by WeeklyGroupId), as TalleRex.EnterpriseServer.DataBase's migrations 4473 and 4541 set them.
    /// </summary>
    public enum CheckInApprovalRequestTypes
    {
        PTO_OR_HOLIDAY = 0,
        OT = 1
    }
}
