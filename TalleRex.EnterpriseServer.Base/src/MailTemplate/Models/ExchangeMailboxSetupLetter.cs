/*
 * Mail model for a mailbox setup message. It carries the organization, the user, the Exchange
 * account, and the domain, sign-in, DNS, autodiscover, web mail, sync and SMTP settings a new
 * mailbox needs, plus three flags. Only User and PasswordResetUrl get template names, 'user' and
 * 'PswResetUrl'; the other members have no Statement attribute.
 */
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
#pragma warning disable 1591
    public class ExchangeMailboxSetupLetter : StatementModel
    {
        public Organization Organization { get; set; }

        [Statement(PropertyName = "user")]
        public UserInfo User { get; set; }

        public ExchangeAccount Account { get; set; }

        public string AccountDomain { get; set; }

        public string DefaultDomain { get; set; }

        [Statement(PropertyName = "PswResetUrl")]
        public string PasswordResetUrl { get; set; }

        public string SamDomain { get; set; }

        public string SamUsername { get; set; }

        /// <summary>
        /// The arrays have no initializer and stay null until set.
        /// </summary>
        public string[] NameServers { get; set; }

        public string TempDomain { get; set; }

        public string AutodiscoverIP { get; set; }

        public string AutodiscoverDomain { get; set; }

        public string OwaUrl { get; set; }

        public string ActiveSyncServer { get; set; }

        public string[] SmtpServers { get; set; }

        public bool Email { get; set; }

        public bool Signup { get; set; }

        public bool PMM { get; set; }
    }
}
#pragma warning restore 1591
