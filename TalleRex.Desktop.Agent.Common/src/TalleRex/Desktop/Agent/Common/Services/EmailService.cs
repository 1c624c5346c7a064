/*
 * Adds mailbox accounts to the local mail client for the user whose credentials are stored under a
 * fixed credential name. It bases this on whether the server API reports an on-premise or an
 * online mailbox. For version 16 clients with no existing profile, it closes the client, creates
 * the profile, restarts it, waits a minute and names the account. For other versions, it adds a
 * profile for each mailbox kind the server reports but the local account lacks. In that case it
 * closes and restarts the client only if it was running. Any exception is logged and swallowed.
 */
using System;
using System.Threading;
using TalleRex.Desktop.Agent.Common.Helpers;
using TalleRex.Desktop.Agent.Common.Model;

namespace TalleRex.Desktop.Agent.Common.Services
{
	public class EmailService
	{
		public static void CreateEmailAccount()
		{
			try
			{
				Log.For(typeof(EmailService)).Info("Creating ROH account...");
				var credentialService = new CredentialService();

				var credentials = credentialService.Get("SyteraMapDriveClient");
				var mapiModel = OutlookHelper.GetMapiInformationFromApi(credentials);

				if (mapiModel == null)
				{
					Log.For(typeof(EmailService)).Info("MapiModel equals null.");
					return;
				}

				if (!mapiModel.IsExchangeOnPremiseAccountExist && !mapiModel.IsExchangeOnlineAccountExist)
				{
					Log.For(typeof(EmailService)).Info("User doesn't have any account.");
					return;
				}

				// Read before anything is closed, so the later restart decision reflects whether
				// the user had the client open.
				var isProcessRunning = OutlookHelper.IsOutlookRunning();

				if (!OutlookHelper.IsOutlookInstalled())
				{
					Log.For(typeof(EmailService)).Info("Outlook doesn't installed.");
					return;
				}

				var userAccount = OutlookHelper.IsAccountExist(credentials.Username, mapiModel.ServerName);
				var profileExists = OutlookHelper.Is2016AccountExist(credentials.Username);

				// True only if the client is running and a reported mailbox kind is missing
				// locally. Example: running, server reports an online mailbox, local account has
				// none gives true.
				var isOutlookShouldBeClosed =
					(isProcessRunning &&
					 ((mapiModel.IsExchangeOnPremiseAccountExist && !userAccount.IsExchangeOnPremiseAccountExist) ||
					 (mapiModel.IsExchangeOnlineAccountExist && !userAccount.IsExchangeOnlineAccountExist)));

				// Does not depend on whether the client is running.
				var shouldCreate2016 =
					(mapiModel.IsExchangeOnPremiseAccountExist || mapiModel.IsExchangeOnlineAccountExist) && !profileExists;

				// A prefix check on the version string, so "16.0.x" takes this path and any other
				// version takes the older one.
				var is2016 = OutlookHelper.GetInstalledOutlookVersion().StartsWith("16");

				if (is2016 && shouldCreate2016)
				{
					Log.For(typeof(EmailService)).Info("Outlook should be closed.");
					OutlookHelper.CloseOutlook();
					OutlookHelper.CreateOutlook2016Account(credentials.Username);
					OutlookHelper.StartOutlook();
					// Blocks the calling thread for 60 seconds so the restarted client has time
					// before the account is named.
					Thread.Sleep(60 * 1000);
					OutlookHelper.SetAccountName(credentials.Username);
				}

				if (!is2016)
				{
					if (isOutlookShouldBeClosed)
					{
						Log.For(typeof(EmailService)).Info("Outlook should be closed.");
						OutlookHelper.CloseOutlook();
					}

					if (mapiModel.IsExchangeOnPremiseAccountExist && !userAccount.IsExchangeOnPremiseAccountExist)
					{
						OutlookHelper.CreateRohProfile(credentials.Username, mapiModel.AutodiscoverRedirectServerFqdn,
							mapiModel.ServerName, Enums.AuthPackage.AnonymousAuthentication, true);
					}

					if (mapiModel.IsExchangeOnlineAccountExist && !userAccount.IsExchangeOnlineAccountExist)
					{
						OutlookHelper.CreateRohProfile(credentials.Username, "outlook.office365.com", "outlook",
							Enums.AuthPackage.AnonymousAuthentication, true);
					}

					if (isOutlookShouldBeClosed)
					{
						OutlookHelper.StartOutlook();
					}
				}

				Log.For(typeof(EmailService)).Info("ROH account created.");
			}
			catch (Exception ex)
			{
				Log.For(typeof(EmailService)).Error(ex.Message, ex);
			}
		}
	}
}
