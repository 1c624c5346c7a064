using System;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Commands
{
	/// <summary>
	/// Asks the agent to collect logs. BundleGuid ties the upload to a diagnostics bundle, and
	/// Profile chooses what is collected.
	/// </summary>
	public class SendLogsCoommand
	{
		public int UserId { get; set; }

		/// <summary>Carries MailRequestGuid for agents that predate it. Remove when no agent in the field reads it.</summary>
		[Obsolete("Carries MailRequestGuid for agents that predate it (#18311). Remove when no agent in the field reads it.")]
		public string Email { get; set; }

		/// <summary>
		/// This is the identifier current agents read; Email exists only for older agents.
		/// </summary>
		public Guid MailRequestGuid { get; set; }
		public Guid BundleGuid { get; set; }
		public DiagnosticCollectionProfile Profile { get; set; }
	}
}
