/*
 * Carries a bulk weekly overtime decision to an authorizer: the recipient, the managing user, the
 * approval flag and the affected entries, which start as an empty list.
 */
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Base.Users;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class BulkWeeklyOvertimeApprovalEmailForAuthorizer : StatementModel
    {
        public UserInfo User { get; set; }
        public ApprovalRequestUserInfo ManagerUser { get; set; }
        public bool IsApproved { get; set; }
        public List<WeeklyOvertimeEntry> ApprovedOvertimeEntries { get; set; } = new List<WeeklyOvertimeEntry>();
    }
}
