/*
 * Password expiration notice for a peer user, with the change and expiry times and a reset link.
 * Both DateTime values are DateTime.MinValue until set, and Priority is MailPriority.Normal unless
 * assigned. Settings and Priority carry IgnoreStatement.
 */
#nullable enable
using System;
using System.Net.Mail;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class PeerPasswordExpirationLetter : StatementModel
    {
        [IgnoreStatement]
        public UserSettings? Settings { get; set; }

        [IgnoreStatement]
        public MailPriority Priority { get; set; }

        [Statement(PropertyName = "user")]
        public UserInfo? User { get; set; }

        public DateTime PasswordChanged { get; set; }

        public DateTime PasswordExpiration { get; set; }

        [Statement(PropertyName = "PasswordResetLink")]
        public string PasswordResetLink { get; set; }
    }
}
