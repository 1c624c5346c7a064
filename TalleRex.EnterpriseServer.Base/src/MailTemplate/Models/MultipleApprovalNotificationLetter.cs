/*
 * Letter for an approval decision covering several entries. User, AuthorizerUser and
 * ApprovedEntries start as new empty objects, so a template can read them without null checks even
 * if the caller sets none.
 */
#nullable enable
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class MultipleApprovalNotificationLetter : StatementModel
    {
        public bool IsApproved { get; set; }

        public UserInfo User { get; set; } = new UserInfo();

        public ApprovalRequestUserInfo AuthorizerUser { get; set; } = new ApprovalRequestUserInfo();

        public List<ApprovedEntry> ApprovedEntries { get; set; } = new List<ApprovedEntry>();
    }
}
