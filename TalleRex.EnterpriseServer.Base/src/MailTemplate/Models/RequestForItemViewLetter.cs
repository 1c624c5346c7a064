/*
 * Holds a requesting user, an owner, item details, a confirmation page URL, a stated reason, and
 * the request's IP address and location.
 */
using System.Net.Mail;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class RequestForItemViewLetter : StatementModel
    {
        /// <summary>
        /// Settings and Priority are marked IgnoreStatement, so StatementModel skips them when it
        /// lists template statements.
        /// </summary>
        [IgnoreStatement]
        public UserSettings Settings { get; set; }

        [IgnoreStatement]
        public MailPriority Priority { get; set; }

        public UserInfo User { get; set; }

        public UserInfo RequestUser { get; set; }

        public string TagTypes { get; set; }

        public string LinkedItemType { get; set; }

        public UserInfo Owner { get; set; }

        public string ConfirmPageUrl { get; set; }

        public string ItemName { get; set; }

        public bool IsPasswordItem { get; set; }

        public string ReasonForAccess { get; set; }

        public string IP { get; set; }

        public IPGeolocationData Location { get; set; }
    }
}
