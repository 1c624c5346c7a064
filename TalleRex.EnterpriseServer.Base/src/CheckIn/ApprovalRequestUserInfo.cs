using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    /// <summary>
    /// The requesting or authorizing person named in an approval letter.
    /// </summary>
    public class ApprovalRequestUserInfo
    {
        public string FullName { get; set; }
        public string Email { get; set; }
        public string DateForApproval { get; set; }
        public string OriginalTotalHours { get; set; }
        public string NewTotalHours { get; set; }
        public string LinkToApproveTime { get; set; }
    }
}
