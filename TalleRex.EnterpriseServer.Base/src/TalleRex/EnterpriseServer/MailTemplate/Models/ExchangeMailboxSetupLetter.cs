/*
 * Gathers organization, account, domain, server and address data for a mailbox setup mail, plus
 * three flags. The Statement attribute exposes User as user and PasswordResetUrl as PswResetUrl,
 * so templates must use those names.
 */
using TalleRex.Providers.HostedSolution;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.MailTemplate.Models 
{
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
		/// NameServers and SmtpServers are arrays that stay null until assigned.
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
