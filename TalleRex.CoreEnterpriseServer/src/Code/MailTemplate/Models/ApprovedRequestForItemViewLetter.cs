/*
 * Holds the values for an approval notice about an item-view request. Statement attributes name
 * each template-facing value: user, approvedUser, ItemViewLink, comment and IsApproved. Settings
 * and Priority carry IgnoreStatement instead.
 */
using System.Net.Mail;
using TalleRex.CoreTemplates.Attributes;
using TalleRex.CoreEnterpriseServer.MailTemplate.Models;

namespace TalleRex.CoreEnterpriseServer.Code.MailTemplate.Models
{
    public class ApprovedRequestForItemViewLetter : StatementModel
    {
        /// <summary>
        /// Settings and Priority sit beside the template values but are tagged IgnoreStatement, not
        /// Statement.
        /// </summary>
        [IgnoreStatement]
        public UserSettings Settings { get; set; }

        [IgnoreStatement]
        public MailPriority Priority { get; set; }

        [Statement(PropertyName = "user")]
        public UserInfo User { get; set; }

        [Statement(PropertyName = "approvedUser")]
        public UserInfo ApprovedUser { get; set; }

        [Statement(PropertyName = "ItemViewLink")]
        public string ItemViewLink { get; set; }

        [Statement(PropertyName = "comment")]
        public string Comment { get; set; }

        [Statement(PropertyName = "IsApproved")]
        public bool IsApproved { get; set; }
    }
}
