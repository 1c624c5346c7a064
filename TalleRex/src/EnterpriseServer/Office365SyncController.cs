/*
 * Keeps an organization's local records in step with its Microsoft Online tenant: security groups,
 * mailbox email addresses, domains, subscription quantities, user sync state and distribution
 * lists. Most public operations open a task with the task manager, load the organization by item
 * id and call the Microsoft Online, Exchange and Exchange Online controllers. They record errors
 * on a result object and close the task in a finally block, passing the result only when it
 * failed. Loops over accounts, groups or domains catch errors per item where a catch is present,
 * so one bad entry does not stop the batch. User sync can run directly, per account, or be queued
 * as a one-time scheduled task guarded by a pending flag in the organization's O365 settings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalleRex.Core.Common;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.HostedSolution.MicrosoftOnlineServices;
using TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Core.Common.ResultObjects;
using TalleRex.CoreBase.Proxy;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.HostedSolution;
using TalleRex.CoreEnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Scheduling.Helper;
using TalleRex.EnterpriseServer.Extensions;
using Newtonsoft.Json;
using LogExtension = TalleRex.EnterpriseServer.Extensions.LogExtension;

namespace TalleRex.EnterpriseServer
{
	/// <summary>
	/// Exposed as a singleton; the constructor keeps every dependency as a Lazy and never reads
	/// .Value, so each collaborator is resolved only when a method first uses it.
	/// </summary>
	public class Office365SyncController : Singleton<Office365SyncController>, IOffice365SyncController, IController
	{
		private readonly Lazy<SecurityContext> _securityContext;
		private readonly Lazy<IOrganizationController> _organizationController;
		private readonly Lazy<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
		private readonly Lazy<IExchangeServerController> _exchangeServerController;
		private readonly Lazy<IPackageController> _packageController;
		private readonly Lazy<IExchangeOnlineController> _exchangeOnlineController;
		private readonly Lazy<CoreEnterpriseServer.IUserController> _userController;
		private readonly Lazy<IServerController> _serverController;
		private readonly Lazy<IOffice365LicensesController> _office365LicensesController;
		private readonly Lazy<ISchedulerTaskHelper> _schedulerTaskHelper;
		private readonly Lazy<ITaskManager> _taskManager;
		private readonly Lazy<ISystemController> _systemController;
		private readonly Lazy<IDataProvider> _dataProvider;

		/// <summary>
		/// Local addresses are stored without this prefix and remote ones carry it, so comparisons
		/// prepend it to the local side, and values written back locally have it stripped after
		/// lowercasing, which also removes an upper-case "SMTP:".
		/// </summary>
		private const string Smtp = "smtp:";
		

		public Office365SyncController(Lazy<SecurityContext> securityContext, Lazy<IOrganizationController> organizationController,
			Lazy<IMicrosoftOnlineServicesController> microsoftOnlineServicesController, Lazy<IExchangeServerController> exchangeServerController,
			Lazy<IPackageController> packageController, Lazy<IExchangeOnlineController> exchangeOnlineController, Lazy<ISchedulerTaskHelper> schedulerTaskHelper,
			Lazy<CoreEnterpriseServer.IUserController> userController, Lazy<IServerController> serverController, Lazy<IOffice365LicensesController> office365LicensesController,
			Lazy<ITaskManager> taskManager, Lazy<ISystemController> systemController, Lazy<IDataProvider> dataProvider)
		{
			_dataProvider = dataProvider;
			_systemController = systemController;
			_schedulerTaskHelper = schedulerTaskHelper;
			_securityContext = securityContext;
			_organizationController = organizationController;
			_microsoftOnlineServicesController = microsoftOnlineServicesController;
			_exchangeServerController = exchangeServerController;
			_packageController = packageController;
			_exchangeOnlineController = exchangeOnlineController;
			_userController = userController;
			_serverController = serverController;
			_office365LicensesController = office365LicensesController;
			_taskManager = taskManager;
		}

		/// <summary>
		/// Builds the list of tenant security groups that are not yet linked to a local group;
		/// throws when the organization does not exist instead of returning a result object.
		/// </summary>
		public List<OrganizationSecurityGroup> GetO365GroupsForImport(int itemId)
		{
			Organization organization = _organizationController.Value.GetOrganization(itemId);
			if (organization == null)
			{
				throw new NullReferenceException("Organization not found");
			}


			// Loads the local security groups in a single page (start 0, size int.MaxValue) so
			// every already-synced group takes part in the filter below.
			ExchangeAccount[] syncedGroups = _organizationController.Value.GetOrganizationSecurityGroupsPaged(itemId, "", "",
				null, 0, int.MaxValue, 0).PageItems;

			OrganizationO365Settings o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

			// Removes spaces from remote account names before comparing, and keeps a remote group
			// only if no local group matches it by name (current culture, ignoring case) or by
			// Azure object id. Either match excludes it: a remote "Sales Team" is dropped when a
			// local "salesteam" exists, even if the ids differ.
			return _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(
					 _microsoftOnlineServicesController.Value.GetMosServiceId(organization.PackageId), 0)
				 .GetO365SecurityGroups(o365Settings)
				 .ToList().Select(g => new OrganizationSecurityGroup
				 {
					 AccountName = g.AccountName.Replace(" ", ""),
					 DisplayName = g.DisplayName,
					 AzureObjectId = g.AzureObjectId,
					 Notes = g.Notes
				 })
				 .Where(group => syncedGroups.All(syncedGroup => !string.Equals(syncedGroup.AccountName, group.AccountName, StringComparison.CurrentCultureIgnoreCase) && syncedGroup.AzureObjectId != group.AzureObjectId))
				 .ToList();
		}
		

        /// <summary>
        /// Creates one local security group per requested group, flags it as MOS-synced, links it
        /// to the matching tenant group and copies over the members that already exist locally.
        /// Returns the id of the last group created, or a negative code.
        /// </summary>
        public IntResult ImportO365Groups(int itemId, List<ExchangeAccount> importedGroups, int locationId)
        {
	        // Every path, including the early returns inside try, passes through the finally block
	        // that completes this task.
	        IntResult result = _taskManager.Value.StartResultTask<IntResult>("MICROSOFT_ONLINE_SERVICES", "IMPORT_O365_GROUPS");

            try
            {
                Organization organization = _organizationController.Value.GetOrganization(itemId);
                if (organization == null)
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }

	            // Checks the quota for the whole batch before creating anything; on failure
	            // returns -3123 in Value without touching the directory.
	            if (!CheckO365GroupQuota(itemId, importedGroups.Count))
	            {
		            result.Value = -3123;
		            return result;
	            }

	            OrganizationO365Settings o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
				
				var mos = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(
				_microsoftOnlineServicesController.Value.GetMosServiceId(organization.PackageId), 0);

	            // Fetched once before the loop, so the lookup list reflects only groups that were
	            // unlinked when the import started.
	            List<OrganizationSecurityGroup> o365Groups = GetO365GroupsForImport(itemId);

                foreach (var importedGroup in importedGroups)
                {
                    // Value is overwritten for each group; a negative value stops the loop, and
                    // groups created in earlier iterations are kept.
                    result.Value = _organizationController.Value.CreateSecurityGroup(itemId, importedGroup.DisplayName, null);

                    if (result.Value < 0)
                    {
						return result;
                    }

                    var groupId = result.Value;

					_dataProvider.Value.UpdateMosExchangeAccountSettings(itemId, groupId, true);

                    // Matches the requested group to the tenant group by account name, invariant
                    // culture and ignoring case. The tenant side already has spaces removed, so
                    // the caller should pass names without spaces. With no match the group stays
                    // local with only its display name.
                    var o365Group = o365Groups.FirstOrDefault(g => string.Equals(g.AccountName, importedGroup.AccountName, StringComparison.InvariantCultureIgnoreCase));
                    if (o365Group != null)
                    {
						_dataProvider.Value.UpdateExchangeAccountAzureObjectId(groupId, o365Group.AzureObjectId);

						List<string> groupMemberNames = new List<string>();
						var members = mos.GetO365GroupMembers(o365Settings, o365Group.DisplayName);
						// Tenant members are mapped to local accounts by user principal name;
						// members with no local account are left out of the member list.
						foreach (var member in members)
						{
							var localAccount = _organizationController.Value.GetAccountByUserPrincipalName(member.UserPrincipalName);
							if (localAccount != null)
							{
								groupMemberNames.Add(localAccount.AccountName);
							}
						}

						_organizationController.Value.SetSecurityGroupGeneralSettings(itemId,
							 groupId,
							 o365Group.DisplayName,
							 groupMemberNames.ToArray(),
							 o365Group.Notes,
							 locationId);
		            }
                }
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_IMPORT_O365_GROUPS", ex);
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                if (!result.IsSuccess)
                    _taskManager.Value.CompleteResultTask(result);
                else
                    _taskManager.Value.CompleteResultTask();
            }
            return result;
        }

		/// <summary>
		/// Quota check for security groups: false when statistics are unavailable, true when the
		/// allocation is -1 (unlimited), otherwise current plus new must fit. Example: 8 used, 3
		/// new, 10 allocated gives 11 &lt;= 10, so false.
		/// </summary>
		public bool CheckO365GroupQuota(int itemId, int newGroupsCount = 1)
		{
			OrganizationStatisticsSelectively statisticsSelectively = _organizationController.Value.OrganizationStatisticsSelectively(itemId, true, false, false);

			if (statisticsSelectively == null)
			{
				return false;
			}
			if (statisticsSelectively.AllocatedO365Groups == -1)
			{
				return true;
			}

			return statisticsSelectively.O365Groups + newGroupsCount <= statisticsSelectively.AllocatedO365Groups;
		}


		/// <summary>
		/// Reconciles email addresses between local Exchange mailboxes and the tenant for
		/// O365-synced accounts. accountId 0 means every account. emailsForDelete lists bare
		/// addresses to be removed from the tenant mailbox.
		/// </summary>
		public ResultObject SynchronizeMailboxEmailAddresses(int itemId, int accountId = 0, List<string> emailsForDelete = null)
		{
			ResultObject result = _taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "SYNCHRONIZE_MAILBOX_EMAILS");

			try
			{
				Organization organization = _organizationController.Value.GetOrganization(itemId);
				if (organization == null)
				{
					result.IsSuccess = false;
					result.AddError("", new NullReferenceException("Organization not found"));
					return result;
				}


				// Organizations whose package has no "Exchange" group are skipped, and the result
				// is returned still in its started state.
				if (_packageController.Value.GetPackageContext(organization.PackageId).Groups.All(g => g.Key != "Exchange"))
				{
					return result;
				}

				List<OrganizationUser> dbAccounts = GetDbAccounts(organization);

				LogExtension.Write($"accountId {accountId}", _taskManager);

				// Only accounts marked as O365 accounts and not flagged as wrong are reconciled.
				foreach (var account in dbAccounts.Where(a => a.IsO365Account && !a.O365WrongAccount))
				{
					if (accountId != 0 && account.AccountId != accountId)
					{
						continue;
					}

				    try
				    {
						LogExtension.WriteObject(account, _taskManager);

					    // An account with no local addresses or no remote smtp addresses is
					    // skipped entirely, so the deletion step below is skipped for it too.
					    var localEmails = _exchangeServerController.Value.GetMailboxEmailAddresses(itemId, account.AccountId);

					    if (!localEmails.Any())
					    {
						    continue;
					    }

					    var remoteEmails = GetRemoteEmails(itemId, account);

					    if (!remoteEmails.Any())
					    {
						    continue;
					    }

					    // The lists differ when their counts differ or when any address on either
					    // side has no case-insensitive match on the other, with "smtp:" prepended
					    // to local addresses.
					    if ((localEmails.Length != remoteEmails.Count ||
					         !localEmails.All(
						         l1 =>
							         remoteEmails.Any(
								         l2 =>
									         l2.EmailAddress.Equals(Smtp + l1.EmailAddress, StringComparison.InvariantCultureIgnoreCase))) ||
					         !remoteEmails.All(
						         l1 =>
							         localEmails.Any(
								         l2 => (Smtp + l2.EmailAddress).Equals(l1.EmailAddress, StringComparison.InvariantCultureIgnoreCase)))))
					    {
						    // Local addresses missing from the tenant are turned into prefixed
						    // tenant addresses that keep their primary flag. If there are any,
						    // they are merged with the remote list and the combined list is saved
						    // to the tenant mailbox.
						    var emailAddresses =
							    localEmails.Where(
								    localEmail =>
									    remoteEmails.All(
										    remoteEmail =>
											    !remoteEmail.EmailAddress.Equals(Smtp + localEmail.EmailAddress,
												    StringComparison.InvariantCultureIgnoreCase)))
							               .Select(
								               localEmail =>
									               new ExchangeOnlineEmailAddress
									               {
										               EmailAddress = Smtp + localEmail.EmailAddress,
										               IsPrimary = localEmail.IsPrimary
									               })
							               .ToList();

					        if (emailAddresses.Any())
					        {
						        List<ExchangeOnlineEmailAddress> newEmails =
							        emailAddresses.Union(remoteEmails).ToList();

						        UpdateRemoteEmails(itemId, account, newEmails);
					        }

					        // Only tenant addresses on domains the organization has as Verified
					        // are copied back locally.
					        var organizationDomains =
						        _organizationController.Value.GetOrganizationDomains(itemId, true)
						                               .Where(d => d.MosDomainType == MosDomainTypes.Verified);

					        // Uses the remote list read before the save above. The domain is the
					        // text after the first '@'; an address without '@' throws here, and
					        // the per-account catch records it.
					        foreach (ExchangeOnlineEmailAddress emailAddress in
						        remoteEmails.Where(
							        remoteEmail =>
								        localEmails.All(
									        localEmail =>
										        !(Smtp + localEmail.EmailAddress).Equals(remoteEmail.EmailAddress,
											        StringComparison.InvariantCultureIgnoreCase)))
						                    .Where(address => organizationDomains.Any(d =>
						                        d.DomainName.Equals(address.EmailAddress.Split('@')[1],
							                        StringComparison.InvariantCultureIgnoreCase)))
						                    .ToList())
					        {
						        if (emailsForDelete == null || !emailsForDelete.Any(
							            emailForDelete => (Smtp + emailForDelete).Equals(emailAddress.EmailAddress, StringComparison.InvariantCultureIgnoreCase)))
						        {
							        _exchangeServerController.Value.AddMailboxEmailAddress(itemId, account.AccountId,
								        emailAddress.EmailAddress.ToLower().Replace(Smtp, ""), false,
								        false);
							        result.InfoMessages.Add(
								        $"'{account.UserPrincipalName}'. Added email Address '{emailAddress.EmailAddress}'");
						        }
					        }
					    }

				        if (emailsForDelete != null)
				        {
					        List<ExchangeOnlineEmailAddress> newEmails =
						        remoteEmails.Where(
							        remoteEmail =>
								        emailsForDelete.All(
									        emailForDelete =>
										        !(Smtp + emailForDelete).Equals(remoteEmail.EmailAddress,
											        StringComparison.InvariantCultureIgnoreCase))).ToList();

					        UpdateRemoteEmails(itemId, account, newEmails);
				        }
				    }
				    catch (Exception ex)
				    {
					    result.AddError("MICROSOFT_ONLINE_SERVICES_SYNCHRONIZE_MAILBOX_EMAILS", ex);
					    _taskManager.Value.WriteError(ex);
				    }
				}

				return result;
			}
			catch (Exception ex)
			{
				result.AddError("MICROSOFT_ONLINE_SERVICES_SYNCHRONIZE_MAILBOX_EMAILS", ex);
				_taskManager.Value.WriteError(ex);
			}
			finally
			{
				if (!result.IsSuccess)
					_taskManager.Value.CompleteResultTask(result);
				else
					_taskManager.Value.CompleteResultTask();
			}
			return result;
		}

		/// <summary>
		/// Saves the full address list to the tenant mailbox. Any exception is swallowed, so
		/// callers carry on as if the save had succeeded.
		/// </summary>
		private void UpdateRemoteEmails(int itemId, OrganizationUser account, List<ExchangeOnlineEmailAddress> emailAddresses)
		{
			try
			{
				_exchangeOnlineController.Value.SaveMailBoxAddresses(itemId, account.UserPrincipalName, emailAddresses, account.AccountId);
            }
			catch (Exception)
			{
				// ignored
			}
		}

		/// <summary>
		/// Returns only the tenant addresses whose lowercased form starts with "smtp:", so both
		/// prefix casings qualify. If the remote call throws, the list is empty and the caller
		/// skips the account.
		/// </summary>
		private List<ExchangeOnlineEmailAddress> GetRemoteEmails(int itemId, OrganizationUser account)
		{
			List<ExchangeOnlineEmailAddress> remoteEmails = new List<ExchangeOnlineEmailAddress>();
			
			try
			{
				remoteEmails = _exchangeOnlineController.Value.GetMailboxEmailAddress(itemId, account.UserPrincipalName)
				                                        .Where(address => address.EmailAddress.ToLower().StartsWith(Smtp)).ToList();
			}
			catch (Exception)
			{
				// ignored
			}
			return remoteEmails;
		}

		/// <summary>
		/// Loads the organization's Exchange accounts as the current security-context user, passes
		/// the fixed filter string unchanged, and fills OrganizationUser objects from the second
		/// table of the returned data set.
		/// </summary>
		private List<OrganizationUser> GetDbAccounts(Organization organization)
		{
			string filterValue = "7, 1, 5, 6";

			var ds = _dataProvider.Value.GetExchangeAccountsPaged(_securityContext.Value.User.UserId, organization.Id, filterValue, null, null, null, 0, Int32.MaxValue, false, -1);
			var dbAccounts = new List<OrganizationUser>();
			ObjectUtils.FillCollectionFromDataView(dbAccounts, ds.Tables[1].DefaultView);
			return dbAccounts;
		}

		/// <summary>
		/// Brings domains from the tenant (or the given list) into the hosting space and the
		/// organization, and marks matching organization domains as Verified. Name comparisons
		/// ignore case except in the final lookup.
		/// </summary>
		public ResultObject SyncDomainsWithAAD(int itemId, string[] domainsForImportOrNull)
		{
			ResultObject result = _taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "SYNCHRONIZE_DOMAINS");

			try
			{
				Organization organization = _organizationController.Value.GetOrganization(itemId);
				if (organization == null)
				{
					result.IsSuccess = false;
					result.AddError("", new NullReferenceException("Organization not found"));
					return result;
				}
				
				// A non-null argument replaces the tenant query, so only those names are imported.
				List<string> remoteDomains = (domainsForImportOrNull ?? 
					_microsoftOnlineServicesController.Value.GetO365AllTenantDomains(itemId).Select(d => d.Name)).ToList();


				List<OrganizationDomainName> orgDomainNames = _organizationController.Value.GetOrganizationDomains(itemId, true);
				List<DomainInfo> spaceDomainInfos = _serverController.Value.GetDomains(organization.PackageId, true);
				
				
				// Lazy query, evaluated once by the loop below; every remote domain not yet in the
				// space is added as a domain pointer.
				IEnumerable<string> spaceDomainsForAdd = remoteDomains
					.Where(remoteDomain => spaceDomainInfos.All(spaceDomain => !spaceDomain.DomainName.Equals(remoteDomain, StringComparison.OrdinalIgnoreCase)));
				
				List<string> orgDomainsForAdd = remoteDomains
					.Where(remoteDomain => orgDomainNames.All(orgDomain => !orgDomain.DomainName.Equals(remoteDomain, StringComparison.OrdinalIgnoreCase)))
					.ToList();


				foreach (string spaceDomain in spaceDomainsForAdd)
				{
					_serverController.Value.AddDomainWithProvisioning(organization.PackageId,
						spaceDomain,
						DomainType.DomainPointer,
						false, 0, 0,
						false, false, false, null, false);
				}
				
				// A domain already registered by any organization is not added here, and it
				// produces no info message.
				foreach (string orgDomain in orgDomainsForAdd)
				{
					if (_organizationController.Value.GetOrganizationDomainByDomain(orgDomain) == null)
					{
						_organizationController.Value.AddOrganizationDomain(itemId, orgDomain);
						result.InfoMessages.Add($"'{organization.Name}'. Missed domain '{orgDomain}' was added");
					}
				}

				// Evaluated lazily against the snapshot taken before the additions. It picks
				// existing organization domains that are present remotely but not yet Verified.
				IEnumerable<string> orgDomainsToChange = orgDomainNames
					.Where(orgDomain => remoteDomains.Any(remoteDomain => remoteDomain.Equals(orgDomain.DomainName, StringComparison.OrdinalIgnoreCase)) &&
					                    orgDomain.MosDomainType != MosDomainTypes.Verified).Select(d => d.DomainName);

				// Reloaded after the additions so newly added domains have ids for the type
				// change.
				List<OrganizationDomainName> organizationDomains =
					_organizationController.Value.GetOrganizationDomains(itemId, true);

				foreach (var orgDomain in orgDomainsForAdd.Union(orgDomainsToChange))
				{
					// This lookup uses exact, case-sensitive equality; a name whose stored casing
					// differs from the remote name finds nothing and is skipped.
					OrganizationDomainName  oDomain = organizationDomains.FirstOrDefault(d => d.DomainName == orgDomain);

					if (oDomain != null)
					{
						_microsoftOnlineServicesController.Value.ChangeO365DomainType(itemId, oDomain.DomainId, MosDomainTypes.Verified);

						result.InfoMessages.Add($"'{organization.Name}'. Domain type for '{orgDomain}' was changed to {MosDomainTypes.Verified}");
					}
				}
				return result;
			}
			catch (Exception ex)
			{
				result.AddError("MICROSOFT_ONLINE_SERVICES_SYNCHRONIZE_DOMAINS", ex);
				_taskManager.Value.WriteError(ex);
			}
			finally
			{
				if (!result.IsSuccess)
					_taskManager.Value.CompleteResultTask(result);
				else
					_taskManager.Value.CompleteResultTask();
			}
			return result;
		}

		/// <summary>
		/// Brings partner-managed license subscriptions down to the number of assigned licenses. It
		/// applies only when the tenant id is set and the organization is not on a full-quota
		/// subscription.
		/// </summary>
		public ResultObject FixO365SubscriptionsQuantity(int itemId)
		{
			ResultObject result = _taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "FIX_O365_SUBSCRIPTION_ISSUES");
			try
			{
				Organization organization = _organizationController.Value.GetOrganization(itemId);
				if (organization == null)
				{
					result.IsSuccess = false;
					result.AddError("", new NullReferenceException("Organization not found"));
					return result;
				}
				
				OrganizationO365Settings settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
				if (settings != null)
				{
					
					if (settings.TenantId != null && !settings.FullQuotaSubscription)
					{	
						var mos = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(
							_microsoftOnlineServicesController.Value.GetMosServiceId(organization.PackageId), 0);

						var usedSubscriptions = _microsoftOnlineServicesController.Value.GetO365LicenseStatistics(itemId, false);

						// Considers only enabled, license-type subscriptions whose partner total
						// equals the overall total.
						foreach (var subscription in usedSubscriptions.Items
						                                              .Where(s => s.TotalPartner == s.Total &&
						                                                          s.Status == "Enabled" &&
						                                                          s.UnitType == "Licenses"))
						{
							if (subscription.TotalPartner != subscription.Assigned)
							{
								// Example: partner total 10, assigned 7 sets the quantity to 7.
								// With 0 assigned, the quantity is set to 1 and the subscription
								// is then suspended in a second call, in that order.
								if (subscription.Assigned > 0)
								{
									mos.UpdateSubscriptionQuantity(settings,
										subscription.Id, subscription.Assigned, SubscriptionStateAction.None);

									result.InfoMessages.Add($"'{organization.Name}'. Subscription '{subscription.NameChain}' " +
									                        $"quantity was changed from {subscription.TotalPartner} to {subscription.Assigned}");
								}
								else
								{
									mos.UpdateSubscriptionQuantity(settings,
										subscription.Id, 1, SubscriptionStateAction.None);

									mos.UpdateSubscriptionQuantity(settings,
										subscription.Id, 1, SubscriptionStateAction.Suspend);

									result.InfoMessages.Add($"'{organization.Name}'. Subscription '{subscription.NameChain}' was suspended. " +
									                        $"Quantity was changed from {subscription.TotalPartner} to 1");
								}
							}
						}
					}
				}
				return result;
            }
			catch (Exception ex)
			{
				result.AddError("MICROSOFT_ONLINE_FIX_O365_SUBSCRIPTION_ISSUES", ex);
				_taskManager.Value.WriteError(ex);
			}
			finally
			{
				if (!result.IsSuccess)
					_taskManager.Value.CompleteResultTask(result);
				else
					_taskManager.Value.CompleteResultTask();
			}
			return result;
		}
	    

		/// <summary>
		/// Both report methods share one loop and differ only in the per-organization function they
		/// pass.
		/// </summary>
		public List<InactiveOrganizationUsers> GetMissingO365Users(bool forAdmin)
		{
			return GetMissingUsers(forAdmin, GetMissingO365UsersForOrg);
		}

		public List<InactiveOrganizationUsers> GetMissingADUsers(bool forAdmin)
		{
			return GetMissingUsers(forAdmin, GetMissingADUsersForOrg);
		}

		/// <summary>
		/// Collects, for every organization in the current top task's package, users reported by
		/// the given function. This method therefore needs a running task.
		/// </summary>
		public List<InactiveOrganizationUsers> GetMissingUsers(
			bool forAdmin,
			Func<Organization, InactiveOrganizationUsers, OrganizationO365Settings, InactiveOrganizationUsers> getMissingUsersForOrg)
		{
			List<Organization> organizations = _organizationController.Value.GetOrganizations(_taskManager.Value.TopTask.PackageId, true);
			List<InactiveOrganizationUsers> result = new List<InactiveOrganizationUsers>();

			foreach (Organization org in organizations)
			{
				OrganizationO365Settings organizationSettings = _organizationController.Value.GetOrganizationO365Settings(org.Id);

				// Organizations without a tenant id are skipped. The admin report skips
				// organizations excluded from it, and the customer report skips organizations that
				// have not enabled notifications.
				if (organizationSettings?.TenantId == null)
					continue;

				if (!forAdmin && !organizationSettings.EnableMissingUsersNotifications)
					continue;

				if (forAdmin && organizationSettings.ExcludeFromServerAdminReport)
					continue;

				InactiveOrganizationUsers inactiveUsers;
				try
				{
					inactiveUsers = new InactiveOrganizationUsers
					{
						OrganizationId = org.Id,
						OrganizationName = org.Name,
						InactiveUsers = new List<OrganizationUserExtra>(),
						MailTo = organizationSettings.EmailAddressesToNotify
					};

					// Any exception from the per-organization function silently drops that
					// organization from the report.
					inactiveUsers = getMissingUsersForOrg(org, inactiveUsers, organizationSettings);
				}
				catch (Exception)
				{
					continue;
				}

				// Organizations with nothing to report are left out of the list.
				if (inactiveUsers.InactiveUsers.Any())
				{
					result.Add(inactiveUsers);
				}
			}
			return result;
		}


		/// <summary>
		/// Reports the tenant users returned by GetO365UsersForImport, each with its license names
		/// in Notes.
		/// </summary>
		private InactiveOrganizationUsers GetMissingO365UsersForOrg(Organization org,InactiveOrganizationUsers inactiveUsers,
			OrganizationO365Settings organizationSettings)
		{
			var organizationUsers = _microsoftOnlineServicesController.Value.GetO365UsersForImport(org.Id)
				.Select(u => new OrganizationUser
				{
					DisplayName = u.DisplayName,
					UserPrincipalName = u.UserPrincipalName,
					Country = u.Country,
					AzureObjectId = u.AzureObjectId
				}).ToArray();
			
			var users = AddLicensesInfoToUsers(org, organizationSettings, organizationUsers);
			inactiveUsers.InactiveUsers.AddRange(users);
			return inactiveUsers;
		}

		/// <summary>
		/// Makes one license call per user, skipping the user named in the O365 settings, whose
		/// Notes stay unset. Names are joined with "; " and the trailing separator is trimmed.
		/// Example: E3 and Visio give "E3; Visio", and no licenses give "Unlicensed".
		/// </summary>
		private List<OrganizationUserExtra> AddLicensesInfoToUsers(Organization org,
			OrganizationO365Settings organizationSettings, OrganizationUser[] organizationUsers)
		{
			foreach (var remoteUser in organizationUsers)
			{
				if (!string.Equals(remoteUser.UserPrincipalName, organizationSettings.Username, StringComparison.CurrentCultureIgnoreCase))
				{
					O365UserLicense[] remoteLicenses =
						_microsoftOnlineServicesController.Value.GetUserO365Licenses(org.Id, remoteUser.UserPrincipalName, remoteUser.AzureObjectId);

					remoteUser.Notes = remoteLicenses.Length > 0 ? remoteLicenses.Aggregate("", (s, license) => s + license.Name + "; ").Trim().TrimEnd(';') : "Unlicensed";
				}
			}

			return organizationUsers.Select(u => new OrganizationUserExtra
			{
				AzureObjectId = u.AzureObjectId,
				UserPrincipalName = u.UserPrincipalName,
				DisplayName = u.DisplayName,
				Country = u.Country,
				Notes = u.Notes
			}).ToList();
		}

		/// <summary>
		/// Reports local O365 users that no tenant user matches, either by user principal name or
		/// by Azure object id (ordinal, ignoring case).
		/// </summary>
		private InactiveOrganizationUsers GetMissingADUsersForOrg(Organization org,
			InactiveOrganizationUsers inactiveUsers, OrganizationO365Settings organizationSettings)
		{
			List<OrganizationUser> dbAccounts = _organizationController.Value.GetOrganizationO365Users(org.Id);
			int mosServiceId = _microsoftOnlineServicesController.Value.GetMosServiceId(org.PackageId);
			var mos = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(mosServiceId, 0);

			List<OrganizationUser> remoteO365Users = mos.GetAllO365OrgUsers(organizationSettings);

			var organizationUsers = dbAccounts.Where(localUser =>
				remoteO365Users.All(remoteUser => !remoteUser.UserPrincipalName.Equals(localUser.UserPrincipalName, StringComparison.OrdinalIgnoreCase)
				&& !remoteUser.AzureObjectId.Equals(localUser.AzureObjectId, StringComparison.OrdinalIgnoreCase))).ToArray();
			

		
			inactiveUsers.InactiveUsers.AddRange(organizationUsers.Select(u =>
				new OrganizationUserExtra
				{
					AzureObjectId = u.AzureObjectId,
					UserPrincipalName = u.UserPrincipalName,
					DisplayName = u.DisplayName,
					Country = u.Country
				}).ToList());

			return inactiveUsers;
		}

		/// <summary>
		/// Pushes a mobile phone number to the tenant user. Accounts not synced with O365 return
		/// success without any remote call.
		/// </summary>
		public ResultObject UpdateAzureADUserMobilePhone(int itemId, int accountId, string mobilePhone)
		{
			ResultObject result = _taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "UPDATE_AZURE_USER_MOBILEPHONE");
			try
			{
				Organization org = _organizationController.Value.GetOrganization(itemId);

				if (org == null)
				{
					result.IsSuccess = false;
					result.AddError("", new NullReferenceException("Organization not found"));
					return result;
				}

				var exchangeAccount = _exchangeServerController.Value.GetAccount(itemId, accountId, true);

				result.IsSuccess = true;

				if (!exchangeAccount.IsO365Account)
				{
					return result;
				}

				OrganizationO365Settings o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

				var mos = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(
					_microsoftOnlineServicesController.Value.GetMosServiceId(org.PackageId), 0);

				mos.SyncUserMobilePhone(o365Settings, exchangeAccount.UserPrincipalName,
					exchangeAccount.AzureObjectId, mobilePhone);
			}
			catch (Exception ex)
			{
				result.AddError("MICROSOFT_ONLINE_SERVICES_UPDATE_AZURE_USER_MOBILEPHONE", ex);
				_taskManager.Value.WriteError(ex);
			}
			finally
			{
				if (!result.IsSuccess)
					_taskManager.Value.CompleteResultTask(result);
				else
					_taskManager.Value.CompleteResultTask();
			}
			return result;
		}

	    /// <summary>
	    /// Runs the single-account sync for each id in order and concatenates the outcome rows.
	    /// Each row pairs a user principal name with an error message, or with null on success.
	    /// </summary>
	    public List<Tuple<string, string>> SetUsersSynchronizationWithO365(int itemId, int[] accountIds, bool syncStatus)
	    {
			List<Tuple<string, string>> toProcess = new List<Tuple<string, string>>();

			foreach (int accountId in accountIds)
			{
				var user = _organizationController.Value.GetUserGeneralSettings(itemId, accountId);
				toProcess.AddRange(SetUserSynchronizationWithO365WithExtras(itemId, syncStatus, accountId, user));
			}

		    return toProcess;
	    }

	    /// <summary>
	    /// Turns one sync result into outcome rows and performs the follow-up steps. Errors become
	    /// rows instead of exceptions.
	    /// </summary>
	    public List<Tuple<string, string>> SetUserSynchronizationWithO365WithExtras(int itemId, bool syncStatus,
			int accountId, OrganizationUser user)
	    {
		    List<Tuple<string, string>> result = new List<Tuple<string, string>>();
		    try
		    {
			    var res = SetUserSynchronizationWithO365(itemId, accountId, syncStatus);

			    if (res.Value < 0)
			    {
				    // Error codes are joined with a leading separator; codes A and B give ", A,
				    // B".
				    string error = res.ErrorCodes.Aggregate("", (s, s1) => s + ", " + s1) ?? "";

				    result.Add(new Tuple<string, string>(user.UserPrincipalName, error));
				    return result;
			    }

			    if (!res.IsSuccess)
			    {
				    string error = "Sync/unsync user error. Look audit log for details. " +
				                   res.ErrorCodes.Aggregate("", (s, s1) => s + ", " + s1) ?? "";

				    result.Add(new Tuple<string, string>(user.UserPrincipalName, error));

				    return result;
			    }

			    // A success row is added before the follow-up steps, so a later email failure adds
			    // a second row for the same user.
			    result.Add(new Tuple<string, string>(user.UserPrincipalName, null));

			    if (syncStatus)
			    {
				    // 101 means the account was already synced, or the created user was flagged as
				    // password-synced; no welcome email is sent in that case.
				    if (res.Value != 101)
				    {
					    try
					    {
						    _organizationController.Value.SendNewO365UserEmail(itemId, accountId, true);
					    }
					    catch (Exception ex)
					    {
						    // Takes the third fragment after splitting on "--->" and line breaks
						    // when there are more than two, otherwise the whole message.
						    var parts = ex.Message.Split(new[] {"--->", "\r\n"}, StringSplitOptions.RemoveEmptyEntries);
						    result.Add(parts.Length > 2
							    ? new Tuple<string, string>(user.UserPrincipalName, "Email notification error. " + parts[2])
							    : new Tuple<string, string>(user.UserPrincipalName, "Email notification error. " + ex.Message));
					    }
				    }

				    // Licenses are synced after a successful sync whether or not the email was
				    // sent.
				    _office365LicensesController.Value.SyncUserO365Licenses(itemId, accountId, false, null);
			    }
			    else if (!user.IsO365PasswordSynced)
			    {
				    _organizationController.Value.RemoveAccountPasswordResetState(accountId, false);
			    }
		    }
		    catch (Exception ex)
		    {
			    result.Add(new Tuple<string, string>(user.UserPrincipalName, ex.Message));
		    }
		    return result;
	    }
		/// <summary>
		/// Queues a batch sync as a one-time scheduled task. Returns -2201 while a batch is already
		/// pending, otherwise the result of creating the task.
		/// </summary>
		public int RunSyncUsersWithO365Task(int itemId, int[] accountIds, bool syncStatus)
	    {
		    OrganizationO365Settings settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
		    if (settings.BatchSyncUsersWithO365Pending)
		    {
			    return -2201;
		    }
		    // The flag is saved before the task is created, so a second call made in the meantime
		    // is refused.
		    settings.BatchSyncUsersWithO365Pending = true;
		    _organizationController.Value.UpdateOrganizationO365Settings(itemId, settings);
			string action = syncStatus ? "Sync" : "Unsync";

			var localOrg = _organizationController.Value.GetOrganization(itemId, false);

			// Parameters travel as strings: SYNC_STATUS is "True" or "False", account ids as a
			// JSON array such as "[5,9]", and the initiator's email comes from the current user.
			return _schedulerTaskHelper.Value.CreateOneTimeTask(localOrg.PackageId, "SCHEDULE_TASK_SYNC_USERS_WITH_O365", action + " Users with O365. Organization '" + localOrg.Name + "'",
				 new[]
				{
					new ScheduleTaskParameterInfo{DataType = ScheduleTaskParameterType.String, ParameterId = "SYNC_STATUS", ParameterValue = syncStatus.ToString()},
					new ScheduleTaskParameterInfo{DataType = ScheduleTaskParameterType.String, ParameterId = "ACCOUNT_IDS_SERIALIZED", ParameterValue = JsonConvert.SerializeObject(accountIds)},
					new ScheduleTaskParameterInfo{DataType = ScheduleTaskParameterType.String, ParameterId = "INITIATOR_EMAIL", ParameterValue = _userController.Value.GetUserInternally(_securityContext.Value.User.UserId).Email},
					new ScheduleTaskParameterInfo{DataType = ScheduleTaskParameterType.Int, ParameterId = "ITEM_ID", ParameterValue = itemId.ToString()}
				},
				 int.MaxValue
			 );
	    }

	    /// <summary>
	    /// Syncs or unsyncs one account with the tenant and updates the local sync, Azure id and
	    /// password flags to match. Returns 101 when the account is already synced, and a negative
	    /// Value on quota or domain failures.
	    /// </summary>
	    public IntResult SetUserSynchronizationWithO365(int itemId, int accountId, bool syncStatus, bool leaveUserInO365 = false, bool deleteUser = false)
		{
            IntResult result = _taskManager.Value.StartResultTask<IntResult>("MICROSOFT_ONLINE_SERVICES", "SYNC_USER_WITH_O365");
		    try
		    {
		        Organization org = _organizationController.Value.GetOrganization(itemId, false);
		        if (org == null)
		        {
					result.IsSuccess = false;
					result.AddError("", new NullReferenceException("Organization not found"));
					return result;
		        }
		        OrganizationUser exchangeAccount = _microsoftOnlineServicesController.Value.GetAccount(itemId, accountId);

		        ExchangeAccount managerAccount = exchangeAccount.Manager == null
			                                         ? null
			                                         : _exchangeServerController.Value.GetAccount(itemId,
																			 exchangeAccount.Manager.AccountId, true);

				// Requesting the state the account already has is a no-op; only the already-synced
				// case sets 101.
				if (syncStatus == exchangeAccount.IsO365Account)
		        {
			        if (syncStatus)
			        {
				        result.Value = 101;
			        }
			        return result;
		        }

			    OrganizationO365Settings organizationSettings = _organizationController.Value.GetOrganizationO365Settings(itemId);
			    var mos =
				    _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(
					    _microsoftOnlineServicesController.Value.GetMosServiceId(org.PackageId), 0);

		        string azureObjectId = string.Empty;

		        if (syncStatus)
				{
					// The user quota is checked for one more user; -3109 is returned with
					// IsSuccess false.
					if (!_microsoftOnlineServicesController.Value.CheckO365UserQuota(itemId, 1, false))
					{
						result.IsSuccess = false;
						result.Value = -3109;
						return result;
					}
					// A negative code from the domain check is returned as Value without changing
					// IsSuccess.
					int domainOwerflowCode = _microsoftOnlineServicesController.Value.IsAccountUseO365Domain(itemId, exchangeAccount.UserPrincipalName);
					if (domainOwerflowCode < 0)
					{
						result.Value = domainOwerflowCode;
						return result;
					}

					bool passwordNeverExpires = false;

					OrganizationUser user = _organizationController.Value.GetUserGeneralSettingsWithExtraData(itemId, accountId, false);
					if (user != null)
					{
						passwordNeverExpires = user.PasswordNeverExpires;
					}
					CreateO365UserResult res = mos.CreateO365User(organizationSettings, exchangeAccount.UserPrincipalName, exchangeAccount.AzureObjectId,
															 org.DistinguishedName,
				                                             managerAccount?.UserPrincipalName,
				                                             managerAccount?.AzureObjectId, passwordNeverExpires);


					// Replaces the result object started at the top with the creation result, and
					// that object is what the finally block completes.
					result = res.Result;
					azureObjectId = res.AzureObjectId;
					if (!result.IsSuccess)
					{
						_taskManager.Value.WriteError(string.Format("CreateO365User error: {0}, {1}", result.Value, result.ErrorCodes.Aggregate("", (s, s1) => s + ", " + s1)));
					}
				}
				else
				{
					// Licenses are always deleted first; the tenant user is removed only when
					// leaveUserInO365 is false. Exceptions here are only logged, and the result
					// keeps its previous state, so the local flags below can still be updated.
					try
					{
						_microsoftOnlineServicesController.Value.DeleteAllUserO365Licenses(itemId, accountId, leaveUserInO365, deleteUser);
						
						if (!leaveUserInO365)
						{
							result = mos.RemoveO365User(organizationSettings, exchangeAccount.UserPrincipalName, exchangeAccount.AzureObjectId);
						}
					}
					catch (Exception e)
					{
						_taskManager.Value.WriteError(e);
					}
				}

				// Local state changes only after a successful remote step. On sync, the new Azure
				// id is stored and the user is added in the tenant to every local group it belongs
				// to.
				if (result.IsSuccess)
				{
					_dataProvider.Value.UpdateMosExchangeAccountSettings(itemId, accountId, syncStatus);


					if (syncStatus)
					{
						_dataProvider.Value.UpdateExchangeAccountAzureObjectId(accountId, azureObjectId);
						if (result.Value == 101)
						{
							_dataProvider.Value.UpdateMosExchangeAccountPasswordSyncedStatus(itemId, accountId, true);
						}

						foreach (ExchangeAccount group in _organizationController.Value.GetSecurityGroupsByMember(itemId, accountId, true))
						{
							_microsoftOnlineServicesController.Value.AddUserToGroup(itemId, group.AccountId, accountId);
						}
					}
					else
					{
						 _dataProvider.Value.UpdateMosExchangeAccountPasswordSyncedStatus(itemId, accountId, false);
					}
				}
			    return result;
			}
		    catch (Exception ex)
		    {
			    result.AddError("MICROSOFT_ONLINE_SERVICES_SYNC_USER_WITH_O365", ex);
			    _taskManager.Value.WriteError(ex);
		    }
			finally
			{
				if (!result.IsSuccess)
		            _taskManager.Value.CompleteResultTask(result);
		        else
		            _taskManager.Value.CompleteResultTask();
			}
		    return result;
		}


		/// <summary>
		/// Copies each Exchange Online account's tenant addresses into the local database.
		/// Organizations without a MOS service id are skipped.
		/// </summary>
		public ResultObject SynchronizeO365MailboxEmailAddressesForShedulerTask(int itemId)
		{
			ResultObject result = _taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "SYNCHRONIZE_O365_MAILBOX_EMAILS");

			try
			{
				Organization organization = _organizationController.Value.GetOrganization(itemId);
				if (organization == null)
				{
					result.IsSuccess = false;
					result.AddError("", new NullReferenceException("Organization not found"));
					return result;
				}

				if (_exchangeOnlineController.Value.GetMosServiceId(organization.PackageId) <= 0)
				{
					return result;
				}

				List<ExchangeAccount> dbAccounts = _exchangeOnlineController.Value.GetExchangeOnlineAccounts(organization.Id, "")
				                                                            .Where(x=> !x.O365WrongAccount).ToList();

				foreach (var account in dbAccounts)
				{
					try
					{
						LogExtension.WriteObject(account, _taskManager);

						List<ExchangeOnlineEmailAddress> remoteEmails = _exchangeOnlineController.Value.GetMailboxEmailAddress(itemId, account.UserPrincipalName);

						// An empty remote list leaves the stored addresses unchanged instead of
						// clearing them.
						if (!remoteEmails.Any())
						{
							continue;
						}

						_exchangeOnlineController.Value.SaveAccountEmailAddressesToDB(account.AccountId, remoteEmails);
					}
					catch (Exception ex)
					{
						result.AddError("MICROSOFT_ONLINE_SERVICES_SYNCHRONIZE_O365_MAILBOX_EMAILS", ex);
						_taskManager.Value.WriteError(ex);
					}
				}

				return result;
			}
			catch (Exception ex)
			{
				result.AddError("MICROSOFT_ONLINE_SERVICES_SYNCHRONIZE_O365_MAILBOX_EMAILS", ex);
				_taskManager.Value.WriteError(ex);
			}
			finally
			{
				if (!result.IsSuccess)
					_taskManager.Value.CompleteResultTask(result);
				else
					_taskManager.Value.CompleteResultTask();
			}
			return result;
		}

		/// <summary>
		/// Mirrors tenant distribution lists locally, loading them in one page. Each list's
		/// addresses are stored on the account matched by its primary address, or on a new
		/// distribution-list account.
		/// </summary>
		public ResultObject SynchronizeO365DistributionListsForShedulerTask(int itemId)
		{
			ResultObject result = _taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "SYNCHRONIZE_O365_DISTRIBUTION_LISTS");

			try
			{
				Organization organization = _organizationController.Value.GetOrganization(itemId);
				if (organization == null)
				{
					result.IsSuccess = false;
					result.AddError("", new NullReferenceException("Organization not found"));
					return result;
				}

				if (_exchangeOnlineController.Value.GetMosServiceId(organization.PackageId) <= 0)
				{
					return result;
				}

				List<ExchangeOnlineDistributionGroupTableItem> distributionGroupTableItems =
					_exchangeOnlineController.Value.GetExchangeOnlineDistributionGroups(organization.Id, null, null, null, 0, int.MaxValue).Items;

				foreach (ExchangeOnlineDistributionGroupTableItem item in distributionGroupTableItems)
				{
					try
					{
						_taskManager.Value.Write("Display Name:" + item.DisplayName);
						_taskManager.Value.Write("Email:" + item.EmailAddress);
						
						List<ExchangeOnlineEmailAddress> remoteEmails = _exchangeOnlineController.Value.GetDistributionGroupEmailAddresses(organization.Id,
							 item.EmailAddress);

						ExchangeAccount account = _exchangeOnlineController.Value.GetExchangeAccountByUpn(organization.Id, item.EmailAddress);

						if (account != null)
						{
							_exchangeOnlineController.Value.SaveAccountEmailAddressesToDB(account.AccountId, remoteEmails);
						}
						else
						{
							string accountName = _organizationController.Value.BuildAccountNameEx(organization, item.Name, null);

							int addedAccount = _exchangeOnlineController.Value.AddAccountToDB(itemId, ExchangeAccountType.DistributionList, accountName, item.DisplayName,
								item.EmailAddress, false,
								MailboxManagerActions.None, accountName, null, 0, null, null, null, null, null);
							_exchangeOnlineController.Value.SaveAccountEmailAddressesToDB(addedAccount, remoteEmails);
						}

						// Each non-primary address, trimmed, lowercased and stripped of "smtp:",
						// is passed to DeleteAccountFromDB for the organization.
						foreach (ExchangeOnlineEmailAddress emailAddress in remoteEmails.Where(x => !x.IsPrimary))
						{
							string emailToDelete = emailAddress.EmailAddress.Trim().ToLowerInvariant().Replace(Smtp, "");
							_exchangeOnlineController.Value.DeleteAccountFromDB(organization.Id, emailToDelete);
						}
					}
					catch (Exception ex)
					{
						result.AddError("MICROSOFT_ONLINE_SERVICES_SYNCHRONIZE_O365_DISTRIBUTION_LISTS", ex);
						_taskManager.Value.WriteError(ex);
					}
				}
				return result;
			}
			catch (Exception ex)
			{
				result.AddError("MICROSOFT_ONLINE_SERVICES_SYNCHRONIZE_O365_DISTRIBUTION_LISTS", ex);
				_taskManager.Value.WriteError(ex);
			}
			finally
			{
				if (!result.IsSuccess)
					_taskManager.Value.CompleteResultTask(result);
				else
					_taskManager.Value.CompleteResultTask();
			}
			return result;
		}
	}
}
