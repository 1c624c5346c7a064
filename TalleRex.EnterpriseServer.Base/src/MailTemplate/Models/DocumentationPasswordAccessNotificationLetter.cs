/*
 * Mail model for a password-access notice that holds the user, the password record and the access
 * time under the template names 'user', 'password' and 'AccessTime'.
 */
using System.Net.Mail;
using TalleRex.EnterpriseServer.Base.Documentation.Passwords;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
#pragma warning disable 1591
    public class DocumentationPasswordAccessNotificationLetter : StatementModel
    {
        /// <summary>
        /// Settings and Priority carry IgnoreStatement, unlike the named members below; Priority is
        /// a System.Net.Mail value.
        /// </summary>
        [IgnoreStatement]
        public UserSettings Settings { get; set; }

        [IgnoreStatement]
        public MailPriority Priority { get; set; }

        [Statement(PropertyName = "user")]
        public UserInfo User { get; set; }

        [Statement(PropertyName = "password")]
        public Password Password { get; set; }

        [Statement(PropertyName = "AccessTime")]
        public string AccessTime { get; set; }
    }
}
#pragma warning restore 1591
