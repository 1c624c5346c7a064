/*
 * Enables or disables a single inbox rule in an Exchange Online mailbox. It builds an
 * Enable-InboxRule or Disable-InboxRule command and runs it through the runspace executor obtained
 * for the given credentials. Both methods log the start of the call, execute the command, and log
 * the end in a finally block. They report success as a bool rather than letting command errors
 * escape.
 */
using System;
using TalleRex.Providers.ExchangeOnlineServices;

namespace TalleRex.Providers.MicrosoftOnline.ExchangeOnlines
{
	public abstract partial class ExchangeOnline: HostingServiceProviderBase, IExchangeOnlineServer
	{
		public virtual bool EnableMailboxRule(ExchangeOnlineCredentials credentials, string accountName, string identity)
		{
			ExchangeOnlineLog.LogStart("Enable Mailbox Rule. Account Name:'" + accountName + "'. Identity:'" + identity + "'.", new object[0]);
			// The executor is obtained outside the try, so an exception here reaches the caller
			// instead of producing false.
			IRunspaceExecutor executor = this.GetRunspaceExecutor(credentials);
			try
			{
				EoRunspaceCommand command = new EoRunspaceCommand("Enable-InboxRule");
				command.AddParameter("Identity",	identity);
				command.AddParameter("Mailbox",		accountName);
				// Confirm false and Force true keep the cmdlet from prompting, so it can run
				// non-interactively.
				command.AddParameter("Confirm",		false);
				command.AddParameter("Force",		true);
				executor.Execute(command, null);
				// True only means Execute did not throw; its return value is ignored.
				return true;
			}
			catch (Exception ex)
			{
				ExchangeOnlineLog.LogError("Error on enable Mailbox Rule. Account Name:'" + accountName + "'. Identity:'" + identity + "'. Message:'" + ex.ToString() + "'.", ex);
			}
			finally
			{
				ExchangeOnlineLog.LogEnd("Enable Mailbox Rule. Account Name:'" + accountName + "'. Identity:'" + identity + "'.", new object[0]);
			}
			// Reached only when the command threw; the exception was logged and swallowed.
			return false;
		}

		/// <summary>
		/// Mirrors EnableMailboxRule except for the cmdlet name and log text.
		/// </summary>
		public virtual bool DisableMailboxRule(ExchangeOnlineCredentials credentials, string accountName, string identity)
		{
			ExchangeOnlineLog.LogStart("Disable Mailbox Rule. Account Name:'" + accountName + "'. Identity:'" + identity + "'.", new object[0]);
			IRunspaceExecutor executor = this.GetRunspaceExecutor(credentials);
			try
			{
				EoRunspaceCommand command = new EoRunspaceCommand("Disable-InboxRule");
				command.AddParameter("Identity",	identity);
				command.AddParameter("Mailbox",		accountName);
				command.AddParameter("Confirm",		false);
				command.AddParameter("Force",		true);
				executor.Execute(command, null);
				return true;
			}
			catch (Exception ex)
			{
				ExchangeOnlineLog.LogError("Erorr on Disable Mailbox Rule. Account Name:'" + accountName + "'. Identity:'" + identity + "'. Message:'" + ex.ToString() + "'.", ex);
			}
			finally
			{
				ExchangeOnlineLog.LogEnd("Disable Mailbox Rule. Account Name:'" + accountName + "'. Identity:'" + identity + "'.", new object[0]);
			}
			return false;
		}
	}
}
