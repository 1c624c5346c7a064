using System;

namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    /// <summary>
    /// Who locked (approved) an employee's week and when (CheckInService.GetWeekApprovalInfoForEmployees).
    /// </summary>
    public class WeekApprovalInfo
    {
        public int AccountId { get; set; }
        public int? LockedByUserId { get; set; }
        public DateTimeOffset? LockedDateTime { get; set; }
        // The weekly total report (CheckInService.TotalExcelReport) reads the lock as the week's approval.
        [Newtonsoft.Json.JsonIgnore]
        public int? ApprovedBy => LockedByUserId;
        [Newtonsoft.Json.JsonIgnore]
        public DateTimeOffset? ApprovedDate => LockedDateTime;
    }
}
