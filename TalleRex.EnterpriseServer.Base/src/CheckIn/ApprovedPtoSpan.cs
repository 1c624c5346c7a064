namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    /// <summary>
    /// An approved PTO request of a user (peer id) with its hours per day
    /// (CheckInService day totals).
    /// </summary>
    public class ApprovedPtoSpan
    {
        public int UserId { get; set; }
        public PtoDayHours[] Days { get; set; }
        // The organization account linked to the user, by which the weekly total report
        // (CheckInService.TotalExcelReport) picks each employee's leave; DailyHours is the name it reads Days by.
        public int AccountId { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        public PtoDayHours[] DailyHours => Days;
    }
}
