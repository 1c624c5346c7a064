namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    /// <summary>
    /// One child request (a check-in point) of a <see cref="CheckInApprovalRequestDetail"/>.
    /// </summary>
    public class CheckInApprovalRequestDetailChild
    {
        public int RequestId { get; set; }
        public string Hours { get; set; }
        public string CheckInTime { get; set; }
        public string Status { get; set; }
    }
}
