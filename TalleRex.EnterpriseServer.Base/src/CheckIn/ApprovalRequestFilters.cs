using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    /// <summary>
    /// The filters and page of the check-in approval history (CheckInApprovalService.GetApprovalHistoryItems).
    /// Every filter is optional.
    /// </summary>
    public class ApprovalRequestFilters
    {
        // The account whose requests are listed; none means the current user.
        public int? ParentId { get; set; }
        public List<string> Statuses { get; set; }
        public DateTime? DateFrom { get; set; }
        public DateTime? DateTo { get; set; }
        public string Username { get; set; }
        public string Email { get; set; }
        // 1-based; defaults 1 and 50.
        public int? Page { get; set; }
        public int? PageSize { get; set; }
    }
}
