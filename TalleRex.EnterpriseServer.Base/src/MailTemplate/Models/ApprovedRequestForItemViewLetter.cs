/*
 * Mail template model for an item view request decision. Settings and Priority are marked
 * IgnoreStatement, while the other properties carry explicit PropertyName values.
 */
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Templates.Attributes;
using System.Net.Mail;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class ApprovedRequestForItemViewLetter : StatementModel
    {
        [IgnoreStatement]
        public UserSettings Settings { get; set; }

        [IgnoreStatement]
        public MailPriority Priority { get; set; }

        /// <summary>
        /// Several PropertyName strings differ in case from their C# names, such as "user" and
        /// "approvedUser". Renaming the property leaves the string as it is.
        /// </summary>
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

        [Statement(PropertyName = "itemName")]
        public string ItemName { get; set; }
    }
}
