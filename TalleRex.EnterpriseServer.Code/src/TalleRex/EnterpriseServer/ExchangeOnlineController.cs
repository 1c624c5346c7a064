/*
 * Exposes Exchange Online mailbox and public-folder operations for an organization item by
 * forwarding each request to a MicrosoftOnlineServices provider proxy. Most methods load the
 * organization for itemId and build ExchangeOnlineCredentials whose tenant principal name is the
 * organization's default domain. They then resolve the package's "MicrosoftOnlineServices" service
 * id and call the matching provider method. Write operations and the listing methods run inside a
 * TaskManager task that logs errors and completes in a finally block. Listings are filtered,
 * sorted and paged in memory after the full set is fetched. Mailbox creation chains remote
 * creation, an O365 user check, synchronization, local status updates and automatic rule
 * assignment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TalleRex.EnterpriseServer.Base.Common.Filtering;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.Providers;
using TalleRex.Providers.Common;
using TalleRex.Providers.Exchange;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnline;
using TalleRex.Providers.ResultObjects;
using TalleRex.Server.Client;

namespace TalleRex.EnterpriseServer
{
	public partial class ExchangeOnlineController
	{
		/// <summary>
		/// Resolves the package's service id for the "MicrosoftOnlineServices" group; every
		/// organization-level call below feeds org.PackageId through here before building the
		/// proxy.
		/// </summary>
		public static int GetMosServiceId(int packageId)
		{
			return PackageController.GetPackageServiceId(packageId, "MicrosoftOnlineServices");
		}

		/// <summary>
		/// Builds a new proxy on each call, with additional settings looked up from both the
		/// service id and the item id; Init must run before any provider method is called on the
		/// returned object.
		/// </summary>
		public static MicrosoftOnlineServices GetExchangeOnlineServer(int serviceId, int itemId)
		{
            MicrosoftOnlineServices microsoftOnline = new MicrosoftOnlineServices();
            var settings = MicrosoftOnlineServiceUtils.GetMsolServiceAdditionalSettings(serviceId, itemId);
			ServiceProviderProxy.Init(microsoftOnline, serviceId, settings);
			return microsoftOnline;
		}

		/// <summary>
		/// Runs no TaskManager task, so nothing is logged here; a missing organization reaches the
		/// caller as NullReferenceException.
		/// </summary>
		public static ExchangeOnlineMailbox GetExchangeOnlineMailbox(int itemId, string identity)
		{
			try
			{
				var org = OrganizationController.GetOrganization(itemId);
				if (org == null)
				{
					throw new NullReferenceException("Organization not found");
				}

				// Only the tenant principal name is set; user name and password are left
				// unassigned.
				var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };

                return GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetExchangeOnlineMailbox(credentials, identity);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

	    /// <summary>
	    /// accountTypes is a comma-separated list of numeric TypeDetails values, and null or empty
	    /// means no type filter. writeErrorToLog only decides whether an error is logged, and
	    /// simpleVariant skips linking users and email security.
	    /// </summary>
	    public static ExchangeOnlineMailboxesPaged GetExchangeOnlineMailboxes(int itemId, string accountTypes, string filterColumn, 
			string filterValue, string sortColumn, int startRow, int maximumRows, bool writeErrorToLog = true, bool populateEmailSecurity = false, 
			bool simpleVariant = false)
		{

			TaskManager.StartTask("EXCHANGE_ONLINE", "GetExchangeOnlineMailboxes");
			try
			{
				var org = OrganizationController.GetOrganization(itemId);
				if (org == null)
				{
					throw new NullReferenceException("Organization not found");
				}

				var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };

			    var server = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);

			    var requestStopwatch = System.Diagnostics.Stopwatch.StartNew();

				// Null becomes empty, so Split returns an empty array and the type filter below is
				// skipped.
				accountTypes = accountTypes ?? "";
				var accountTypesArray = accountTypes.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

			    var mailboxes = server.GetExchangeOnlineMailBoxes(credentials);
				// For example, "1,3" keeps mailboxes whose (int)TypeDetails is 1 or 3. The match
				// is against the integer's string form, so a type name instead of its number
				// matches nothing.
				if (accountTypesArray.Any())
					mailboxes = mailboxes.Where(mailbox => accountTypesArray.Contains(((int)mailbox.TypeDetails).ToString())).ToArray();
			    var allMailboxes = AddInfoFromPremisesAccounts(itemId, mailboxes).ToList();

                // This first timing covers the provider fetch, the type filter and the merge
                // above.
                TaskManager.Write($"Exchange Online Request {requestStopwatch.ElapsedMilliseconds:N0}ms");

			    // Restarting makes the second timing cover filtering, sorting, paging and the work
			    // in the full variant.
			    requestStopwatch.Restart();

			    // TotalCount below is the count after filterColumn/filterValue are applied, and
			    // Items is the page taken from the filtered and sorted list. For example, 50
			    // mailboxes with 12 matching, startRow 10 and maximumRows 5 give TotalCount 12 and
			    // items 11 to 15 of the matches.
			    var filteredMailboxes = SortMailboxes(allMailboxes.ApplyFilter(filterColumn, filterValue), sortColumn).ToList();

			    var mPaged = new ExchangeOnlineMailboxesPaged
			    {
			        TotalCount = filteredMailboxes.Count,
			        Items = filteredMailboxes.Skip(startRow).Take(maximumRows).ToList()
			    };

				if (!simpleVariant)
				{

					// load organization users linked to the email
					var accounts = OrganizationController.GetUsersGeneralSettings(itemId, mPaged.Items.Select(i => i.AccountId).ToList());
					// Only the items on the current page are linked. An item with no matching
					// account gets a null OrganizationUser through FirstOrDefault.
					foreach (ExchangeOnlineMailboxTableItem item in mPaged.Items)
					{
						item.OrganizationUser = accounts.FirstOrDefault(u => u.AccountId == item.AccountId);
					}

					// Email security data is filled into the paged result, so it also needs
					// simpleVariant to be false.
					if (populateEmailSecurity)
						EmailSecurityController.GetExchangeOnlineMailboxesInfo(org.Id, org.PackageId, mPaged);

                    // The stopwatch is stopped on both branches, but the second timing is written
                    // only in the full variant.
                    requestStopwatch.Stop();

                    TaskManager.Write($"Users Info Request {requestStopwatch.ElapsedMilliseconds:N0}ms");
				}
				else
				{
                    requestStopwatch.Stop();
				}

				return mPaged;
			}
			catch (Exception ex)
			{
				// With writeErrorToLog false, the error is still rethrown and the task still
				// completed; only the log entry is skipped.
				if (writeErrorToLog)
				{
					TaskManager.WriteError(ex);
				}
				throw;
			}
			finally
			{
				// Pairs with the StartTask above on both success and failure.
				TaskManager.CompleteTask();
			}
		}

		/// <summary>
		/// sortColumnWithWay is a column name optionally followed by " DESC". Null or empty sorts
		/// by Name, while an unknown column sorts by DisplayName ascending. For example,
		/// "PrimaryEmailAddress DESC" sets desc, is stripped to "PrimaryEmailAddress", is
		/// lowercased to "primaryemailaddress" and sorts descending by address.
		/// </summary>
		private static IEnumerable<ExchangeOnlineMailboxTableItem> SortMailboxes(IEnumerable<ExchangeOnlineMailboxTableItem> mailboxes, string sortColumnWithWay)
		{
			if (string.IsNullOrEmpty(sortColumnWithWay))
			{
				return mailboxes.OrderBy(t => t.Name);
			}

			var sortColumn = sortColumnWithWay;
			// EndsWith is case-sensitive, so a lowercase " desc" leaves desc false. The unstripped
			// name then falls through to the default case.
			var desc = sortColumn.EndsWith("DESC");
			if (desc)
			{
				// The pattern removes only a final " DESC" preceded by one space.
				// "DisplayNameDESC" sets desc, keeps its suffix and lands in the default case.
				sortColumn = Regex.Replace(sortColumn, " DESC$", "");
			}

			switch (sortColumn.ToLower())
			{
				case "displayname":
					return desc ? mailboxes.OrderByDescending(t => t.DisplayName) : mailboxes.OrderBy(t => t.DisplayName);
				case "primaryemailaddress":
					return desc ? mailboxes.OrderByDescending(t => t.PrimaryEmailAddress) : mailboxes.OrderBy(t => t.PrimaryEmailAddress);
                case "userprincipalname":
					return desc ? mailboxes.OrderByDescending(t => t.UserPrincipalName) : mailboxes.OrderBy(t => t.UserPrincipalName);
				// The default case ignores desc and always sorts ascending.
				default:
					return mailboxes.OrderBy(t => t.DisplayName);
			}
		}

		public static ExchangeOnlinePublicFoldersPaged GetExchangeOnlinePublicFolders(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
		{
			TaskManager.StartTask("EXCHANGE_ONLINE", "GetExchangeOnlinePublicFolders");

			try
			{
				var org = OrganizationController.GetOrganization(itemId);
				if (org == null)
				{
					throw new NullReferenceException("Organization not found");
				}

				var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };

				// All public folders for the tenant are fetched in one call before filtering and
				// paging.
				var publicFolders = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetExchangeOnlinePublicFolders(credentials);

				// TotalCount here is also the count after the filter, and Items holds the
				// filtered page.
				var filteredFolders = publicFolders.ApplyFilter(filterColumn, filterValue).ToList();
				var result = new ExchangeOnlinePublicFoldersPaged()
				{
					TotalCount = filteredFolders.Count,
                    Items = filteredFolders.Skip(startRow).Take(maximumRows).ToList()
				};

				return result;
			}
			catch (Exception ex)
			{
				TaskManager.WriteError(ex);
				throw;
			}
			finally
			{
				TaskManager.CompleteTask();
			}
		}

		public static void EnableMailbox(int itemId, string identity)
		{
			// The identity is recorded as a task parameter so the task entry shows which mailbox
			// was changed; errors are logged, then rethrown.
			TaskManager.StartTask("EXCHANGE_ONLINE", "ENABLE_MAILBOX", itemId, new BackgroundTaskParameter("identity", identity));
			try
			{
				var org = OrganizationController.GetOrganization(itemId);
				if (org == null)
				{
					throw new NullReferenceException("Organization not found");
				}

				var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };

                GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).EnableMailbox(credentials, identity);
			}
			catch (Exception ex)
			{
				TaskManager.WriteError(ex);
				throw;
			}
			finally
			{
				TaskManager.CompleteTask();
			}
		}

		public static void DisableMailbox(int itemId, string identity)
		{
			// Same flow as EnableMailbox, with the provider's DisableMailbox call.
			TaskManager.StartTask("EXCHANGE_ONLINE", "DISABLE_MAILBOX", itemId, new BackgroundTaskParameter("identity", identity));
			try
			{
				var org = OrganizationController.GetOrganization(itemId);
				if (org == null)
				{
					throw new NullReferenceException("Organization not found");
				}

                var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };

				GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).DisableMailbox(credentials, identity);

			}
			catch (Exception ex)
			{
                TaskManager.WriteError(ex);
				throw;
			}
			finally
			{
				TaskManager.CompleteTask();
			}
		}

        /// <summary>
        /// Each identity runs its own task. The first failure escapes the loop, so later identities
        /// are not processed and earlier ones stay enabled.
        /// </summary>
        public static void EnableMailboxes(int itemId, List<string> identities)
        {
            foreach(var upn in identities)
            {
                EnableMailbox(itemId, upn);
            }
        }

        /// <summary>
        /// Same per-identity behaviour as EnableMailboxes: a failure stops the loop and leaves
        /// earlier mailboxes disabled.
        /// </summary>
        public static void DisableMailboxes(int itemId, List<string> identities)
        {
            foreach (var upn in identities)
            {
                DisableMailbox(itemId, upn);
            }
        }

		/// <summary>
		/// A read-only call with no task and no error logging.
		/// </summary>
		public static ExchangeOnlineOutOfOffice GetMailboxOofSettings(int itemId, string identity)
		{
			var org = OrganizationController.GetOrganization(itemId);
			if (org == null)
			{
				throw new NullReferenceException("Organization not found");
			}

			var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };

            return GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetMailboxOofSettings(credentials, identity);
		}

		public static void SetMailboxOofSettings(int itemId, string identity, ExchangeOnlineOutOfOffice settings)
		{
            TaskManager.StartTask("EXCHANGE_ONLINE", "SET_MAILBOX_OUT_OF_OFFICE_SETTINGS", itemId, new BackgroundTaskParameter("identity", identity));
			try
			{
				var org = OrganizationController.GetOrganization(itemId);
				if (org == null)
				{
					throw new NullReferenceException("Organization not found");
				}

                var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };

                GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).SetMailboxOofSettings(credentials, identity, settings);
			}
			catch (Exception ex)
			{
                TaskManager.WriteError(ex);
				throw;
			}
			finally
			{
                TaskManager.CompleteTask();
			}
		}

        /// <summary>
        /// Failures are reported through the returned ResultObject rather than thrown, and the
        /// catch adds them under "EO_CREATE_MAILBOX". The mailbox name must first resolve to a
        /// local account id.
        /// </summary>
        public static ResultObject CreateExchangeOnlineMailbox(int itemId, string mailboxName, string password, ExchangeOnlineMailboxGeneral generalInfo)
        {
            ResultObject result = TaskManager.StartResultTask<ResultObject>("EXCHANGE_ONLINE", "CreateExchangeOnlineMailbox", itemId);

            try
            {
                var accountId = GetAccountIdByEoIdentity(itemId, mailboxName);

                // A non-positive id counts as not found; this check runs before the organization
                // lookup, so no remote call is made.
                if (accountId <= 0)
                {
                    result.AddError("", new Exception($"Account {mailboxName} was not found"));
                    return result;
                }

                var org = OrganizationController.GetOrganization(itemId);
                if (org == null)
                {
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }

                var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };

                // The provider's result replaces the task's result object, so later errors and the
                // final task completion use the provider's object.
                result = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).CreateMailbox(credentials, mailboxName, password, generalInfo);

                if (result.IsSuccess)
                {
                    // This check runs only after remote creation succeeded. A missing O365 user
                    // adds an error even though the mailbox was already created.
                    var o365UserExists = MicrosoftOnlineServicesController.CheckO365UserAvailability(itemId, mailboxName);

                    if (o365UserExists)
                    {
                        var syncResult = Singleton<Office365SyncController>.Inst.SetUserSynchronizationWithO365(itemId, accountId, true, false, false);

                        if (syncResult.IsSuccess)
                        {
                            // These three local updates run only when synchronization succeeded.
                            DataProvider.UpdateMosExchangeAccountPasswordSyncedStatus(itemId, accountId, true);
                            DataProvider.UpdateMosExchangeAccountSettings(itemId, accountId, true);
                            DataProvider.UpdateExchangeAccountO365Status(accountId, false);

                            // Rule setup catches and logs its own errors, so a rule failure never
                            // marks the creation as failed.
                            SetupAutomaticMailboxRules(itemId, accountId);
                        }
                        else
                        {
                            // Synchronization errors are copied into the result so the caller sees
                            // them with the creation result.
                            result.ErrorCodes.AddRange(syncResult.ErrorCodes);
                        }
                    }
                    else
                    {
                        result.AddError("", new Exception("O365 user not found"));
                    }
                }
            }
            catch (Exception ex)
            {
                result.AddError("EO_CREATE_MAILBOX", ex);
            }
            finally
            {
                // A failed result is handed to CompleteResultTask so its errors are recorded with
                // the task.
                if (!result.IsSuccess)
                {
                    TaskManager.CompleteResultTask(result);
                }
                else
                {
                    TaskManager.CompleteResultTask();
                }
            }

            return result;
        }

        /// <summary>
        /// Attaches every rule flagged AddToNewMailboxesAutomatically to the account, one rule per
        /// call. Failures are logged and never rethrown, including failures while loading the
        /// rules.
        /// </summary>
        public static void SetupAutomaticMailboxRules(int itemId, int accountId)
        {
            try
            {
                var rules = GetExchangeOnlineMailboxRules(itemId)
                                .Where(x => x.AddToNewMailboxesAutomatically).ToList();

                foreach (var rule in rules)
                {
                    // Each rule gets up to 3 attempts with a 5000 ms sleep after every failed one.
                    // A rule that fails all three times therefore costs about 15 s of sleeping
                    // plus the call times.
                    int retries = 3;
                    int delayOnRetry = 5000;

                    for (int i = 0; i < retries; i++)
                    {
                        bool succeeded = true;
                        // isLast is also passed to the association call, and only the last
                        // attempt's exception is logged.
                        bool isLast = i + 1 == retries;

                        try
                        {
                            AssociateExchangeOnlineMailboxRules(accountId, new List<ExchangeOnlineAssociateMailboxRuleModel>
                            {
                                new ExchangeOnlineAssociateMailboxRuleModel
                                {
                                    MailboxRuleId = rule.MailboxRuleID,
                                    IsExchangeGlobalRule = rule.IsExchangeGlobalRule
                                }
                            }, isLast);
                        }
                        catch (Exception ex)
                        {
                            // log last error
                            if (isLast)
                            {
                                TaskManager.WriteError(ex);
                            }
                            succeeded = false;

                            // The sleep also runs after the final failed attempt, before moving to
                            // the next rule.
                            System.Threading.Thread.Sleep(delayOnRetry);
                        }

                        // A successful attempt ends the retries for this rule.
                        if (succeeded) break;
                    }
                }
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex); // just logging error
            }
        }

        public static ExchangeOnlineMailboxGeneral GetExchangeOnlineMaiboxGeneralData(int itemId, string mailboxName)
		{
			var org = OrganizationController.GetOrganization(itemId);
			if (org == null)
			{
				throw new NullReferenceException("Organization not found");
			}

            // UserName and Password are set to empty strings; only the tenant principal name
            // carries the organization.
            var credentials = new ExchangeOnlineCredentials { UserName = "", Password = "", TenantPrincipalName = org.DefaultDomain };

			return GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetMailboxGeneralInformation(credentials, mailboxName);
		}

		public static ExchangeOnlineMailboxContactInformation GetExchangeOnlineMaiboxContactInformation(int itemId, string mailboxName)
		{
			var org = OrganizationController.GetOrganization(itemId);
			if (org == null)
			{
				throw new NullReferenceException("Organization not found");
			}

			// Same credential shape as the general-data call above.
			var credentials = new ExchangeOnlineCredentials { UserName = "", Password = "", TenantPrincipalName = org.DefaultDomain };

            return GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetMailBoxContactInformation(credentials, mailboxName);
		}

		public static ExchangeOnlineMailboxMailTips GetExchangeOnlineMaiboxMailTip(int itemId, string mailboxName)
		{
			var org = OrganizationController.GetOrganization(itemId);
			if (org == null)
			{
				throw new NullReferenceException("Organization not found");
			}

			// Same credential shape as the general-data call above.
			var credentials = new ExchangeOnlineCredentials { UserName = "", Password = "", TenantPrincipalName = org.DefaultDomain };

            return GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetMailBoxMailTip(credentials, mailboxName);
		}

		public static List<ExchangeOnlineEmailAddress> GetMailboxEmailAddress(int itemId, string identity)
		{
			// Unlike the other lookups, GetOrganization is called with an extra false argument.
			var org = OrganizationController.GetOrganization(itemId, false);
			if (org == null)
			{
				throw new NullReferenceException("Organization not found");
			}

            var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };

			// The provider's result is copied into a List for the caller.
			return GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetMailboxEmailAddress(credentials, identity).ToList();
		}

		public static ExchangeOnlineMailboxMailFlow GetMailboxMailFlow(int itemId, string identity)
		{
			// The organization comes from this class's GetOrganization helper, so handling of a
			// missing organization is left to that helper.
			var org = GetOrganization(itemId);
            var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };

            return GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).GetMailboxMailFlow(credentials, identity);
		}

		public static void SetMailboxMailFlow(int itemId, string identity, ExchangeOnlineMailboxMailFlow mailFlow)
		{
			// No identity parameter is recorded with this task, unlike the other mailbox write
			// operations.
			TaskManager.StartTask("EXCHANGE_ONLINE", "SET_MAILBOX_MAILFLOW", itemId);
			try
			{
				var org = GetOrganization(itemId);
                var credentials = new ExchangeOnlineCredentials { TenantPrincipalName = org.DefaultDomain };

                GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId).SetMailboxMailFlow(credentials, identity, mailFlow);
			}
			catch (Exception ex)
			{
				// Throws the value returned by TaskManager.WriteError, after the error has been
				// logged.
				throw TaskManager.WriteError(ex);
			}
			finally
			{
				TaskManager.CompleteTask();
			}
		}
	}
}
