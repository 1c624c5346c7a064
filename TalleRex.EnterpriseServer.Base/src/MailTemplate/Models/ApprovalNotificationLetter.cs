/*
 * Mail template model for an approval decision, holding the decision flag, the recipient, the
 * requester, the authorizer, a day entry and the daily entries.
 */
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Base.Users;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models;

public sealed class ApprovalNotificationLetter : StatementModel
{
    public bool IsApproved { get; set; }

    /// <summary>
    /// Each reference property starts as a new empty object, so none is null unless a caller sets
    /// it so.
    /// </summary>
    public UserInfo User { get; set; } = new UserInfo();

    public ApprovalRequestUserInfo RequestUser { get; set; } = new ApprovalRequestUserInfo();

    public ApprovalRequestUserInfo AuthorizerUser { get; set; } = new ApprovalRequestUserInfo();

    public DayEntryApprovalInfo DayEntry { get; set; } = new DayEntryApprovalInfo();

    public List<DailyApprovalUserEntry> DailyEntries { get; set; } = new List<DailyApprovalUserEntry>();
}
