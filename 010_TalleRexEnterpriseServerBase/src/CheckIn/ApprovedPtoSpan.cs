namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    /// <summary>
    /// An approved PTO request of a user (peer id) with its hours per day. Written from its callers
    /// (CheckInService day totals).
    /// </summary>
    public class ApprovedPtoSpan
    {
        public int UserId { get; set; }
        public PtoDayHours[] Days { get; set; }
    }
}
