namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    /// <summary>
    /// Explicit values keep stored points stable.
    /// </summary>
    public enum TimeEntryPointType
    {
        CheckIn = 0,
        CheckOut = 1,
        Lunch = 2,
        // The name CheckInService.TrackingHistoryExcelReport and CheckInOvertimeService give the meal break.
        LunchBreak = Lunch,
        // The name esCheckInController gives it.
        LunchIn = Lunch
    }
}
