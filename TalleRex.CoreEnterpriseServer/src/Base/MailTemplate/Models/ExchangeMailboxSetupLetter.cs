/*
 * Template model that combines an organization, a user exposed as "user", an Exchange account,
 * domain and SAM names, and a password reset URL exposed as "PswResetUrl". Server details such as
 * name servers, autodiscover, OWA, ActiveSync and SMTP servers follow, along with the Email,
 * Signup and PMM flags.
 */
namespace TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models
{
	using Core.Common.HostedSolution;
	using CoreTemplates.Attributes;
	using TalleRex.CoreEnterpriseServer.MailTemplate.Models;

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
		/// Nothing in this model sets the NameServers and SmtpServers arrays, so they stay null
		/// until the caller assigns them.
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
