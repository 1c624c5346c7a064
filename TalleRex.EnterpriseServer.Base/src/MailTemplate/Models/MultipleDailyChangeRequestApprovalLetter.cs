/*
 * Has the same shape as the multiple approval letter, but its entries are DailyChangeRequestEntry
 * items. IsApproved defaults to false, and the other members start as new empty objects.
 */
#nullable enable
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class MultipleDailyChangeRequestApprovalLetter : StatementModel
    {
        public bool IsApproved { get; set; }

        public UserInfo User { get; set; } = new UserInfo();

        public ApprovalRequestUserInfo AuthorizerUser { get; set; } = new ApprovalRequestUserInfo();

        public List<DailyChangeRequestEntry> ApprovedEntries { get; set; } = new List<DailyChangeRequestEntry>();
    }
}
