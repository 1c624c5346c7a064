/*
 * Mail template model for a manager: the user and a list of weekly overtime entries that starts
 * empty.
 */
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.Templates.Attributes;
using TalleRex.EnterpriseServer.Base.Users;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models;

public class WeeklyOvertimeApprovalRequestNotificationForManager : StatementModel
{
    public UserInfo User { get; set; }

    public List<WeeklyOvertimeEntry> WeeklyOvertimeEntries { get; set; } = new();
}
