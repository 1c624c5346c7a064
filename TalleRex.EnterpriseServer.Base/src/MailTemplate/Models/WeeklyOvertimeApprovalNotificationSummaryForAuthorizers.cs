/*
 * Mail template model for an overtime approval result: the user, the requester and manager, the
 * approval details and whether it was approved. Its day entry starts as a new object.
 */
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.Templates.Attributes;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models;

public class WeeklyOvertimeApprovalNotificationSummaryForAuthorizers : StatementModel
{
    public UserInfo User { get; set; }
    public ApprovalRequestUserInfo RequestUser { get; set; }
    public ApprovalRequestUserInfo ManagerUser { get; set; }
    public OTApprovalModel OTApproval { get; set; }
    public bool IsApproved { get; set; }
    public DayEntryApprovalInfo DayEntry { get; set; } = new();
}
