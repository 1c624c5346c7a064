/*
 * Holds the values for a peer invitation letter. Only User is tagged Statement, under the name
 * "user". Settings, Priority and Owner carry IgnoreStatement.
 */
using System.Net.Mail;
using TalleRex.CoreTemplates.Attributes;
using TalleRex.CoreEnterpriseServer.MailTemplate.Models;

namespace TalleRex.CoreEnterpriseServer.Code.MailTemplate.Models
{
    public class PeerInvitationLetter : StatementModel
    {
        [IgnoreStatement]
        public UserSettings Settings { get; set; }

        [IgnoreStatement]
        public MailPriority Priority { get; set; }

        [Statement(PropertyName = "user")]
        public UserInfo User { get; set; }

        [IgnoreStatement]
        public UserInfo Owner { get; set; }

        /// <summary>
        /// InviteUrl carries neither Statement nor IgnoreStatement, unlike every other member here.
        /// </summary>
        public string InviteUrl { get; set; }
    }
}
