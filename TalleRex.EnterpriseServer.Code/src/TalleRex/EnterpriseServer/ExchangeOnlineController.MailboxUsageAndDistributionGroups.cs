/*
 * Runs Exchange Online operations for the organization identified by itemId: converting mailbox
 * types, reading mailbox organization, usage and delegation data, and listing, reading, editing,
 * creating and importing distribution groups. Nearly every method loads the organization, builds
 * ExchangeOnlineCredentials whose TenantPrincipalName is the organization's default domain,
 * obtains a server through GetExchangeOnlineServer(GetMosServiceId(PackageId), itemId), and
 * forwards the call. Write operations run between TaskManager.StartTask and CompleteTask and log
 * failures with WriteError, while some reads use RunActionInsideTask. After a remote change
 * succeeds, several methods update the local database so it follows the remote state. Import
 * creates each group remotely and then applies mail flow, members and addresses, collecting
 * per-group errors into one exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TalleRex.Providers;
using TalleRex.Providers.Common;
using TalleRex.Providers.Exchange;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.ExchangeOnlineServices.DistributionGroups;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnline;
using TalleRex.Providers.Common.Enums;
using TalleRex.EnterpriseServer.Base.Common.Filtering;

namespace TalleRex.EnterpriseServer
{
	public partial class ExchangeOnlineController
	{
		

		/// <summary>
		/// Maps accountTypeId to a plan name, checks the matching allocation, resolves the local
		/// account, changes the remote mailbox, and records the new type locally. Returns 0 on
		/// success, -1 for a disallowed type or an unknown account, and -2607 when the allocation
		/// check fails.
		/// </summary>
		public static int SetMailBoxType(int itemId, string identity, int accountTypeId)
		{
			// Early returns inside the try still pass through the finally block, so every path
			// completes the task.
			TaskManager.StartTask("EXCHANGE_ONLINE", "SET_MAILBOX_TYPE", itemId);
			try
			{
				var organizationStatistics = OrganizationController.GetOrganizationStatisticsByOrganization(itemId, false);
				string o365MailboxPlan;
				switch (accountTypeId)
				{
					case (int)ExchangeAccountType.SharedMailbox:
						o365MailboxPlan = "Shared";
						// With AllocatedO365SharedMailboxes = 5 and O365SharedMailboxes = 5, 5 >=
						// 5 returns -2607. An allocation of -1 makes the first test false and
						// skips the limit.
						if (organizationStatistics.AllocatedO365SharedMailboxes > -1 && organizationStatistics.O365SharedMailboxes >= organizationStatistics.AllocatedO365SharedMailboxes)
						{
							return -2607;
						}
						break;
					case (int)ExchangeAccountType.Room:
					case (int)ExchangeAccountType.Equipment:
						// Room and Equipment share the resource-mailbox allocation and differ only
						// in the plan name sent to the server. Regular mailboxes are not checked
						// against any allocation.
						o365MailboxPlan = accountTypeId == (int)ExchangeAccountType.Room ? "Room" : "Equipment";
						if (organizationStatistics.AllocatedO365ResourceMailboxes > -1 && organizationStatistics.O365ResourceMailboxes >= organizationStatistics.AllocatedO365ResourceMailboxes)
						{
							return -2607;
						}
						break;
					case (int)ExchangeAccountType.Mailbox:
						o365MailboxPlan = "Regular";
						break;
					default:
						TaskManager.WriteError("Account type is not allowed for conversion");
						return -1;
				}

				// The lookup runs after the type and allocation checks, so those failures return
				// before any account is resolved.
				int accountId = GetAccountIdByEoIdentity(itemId, identity);
				if (accountId <= 0)
				{
					TaskManager.WriteError("Account " + identity + " was not found");
					return -1;
				}
				Organization organization = GetOrganization(itemId);
				var organizationO365Settings = OrganizationController.GetOrganizationO365Settings(itemId);
				// This is the only method here that fills UserName and the decrypted Password from
				// the stored O365 settings. The other methods do not pass stored credentials.
				var credentials = new ExchangeOnlineCredentials
				{
					UserName = organizationO365Settings.Username,
					Password = CryptoUtils.Decrypt(organizationO365Settings.Password),
					TenantPrincipalName = organization.DefaultDomain
				};

				var exos = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);
				// The remote change runs before the database write. If it throws, the local
				// account type is left unchanged.
				exos.SetMailboxType(identity, o365MailboxPlan, credentials);
				DataProvider.SetExchangeAccountType(accountId, accountTypeId);


				return 0;
			}
			catch (Exception ex)
			{
				// The exception returned by WriteError is what reaches the caller.
				throw TaskManager.WriteError(ex);
			}
			finally
			{
				TaskManager.CompleteTask();
			}
		}

		/// <summary>
		/// Pass-through lookup with no task tracking. A missing organization raises
		/// NullReferenceException.
		/// </summary>
		public static ExchangeOnlineMailboxOrganization GetMailboxOrganization(int itemId, string mailboxName)
		{
			var org = OrganizationController.GetOrganization(itemId);
			if (org == null)
			{
				throw new NullReferenceException("Organization not found");
			}


			var credentials = new ExchangeOnlineCredentials
			{
				TenantPrincipalName = org.DefaultDomain
			};

			var exos = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);

			return exos.GetMailboxOrganization(credentials, mailboxName);
		}

		public static ExchangeOnlineMailboxUsage GetMailboxUsage(int itemId, string mailboxName)
		{
			var org = OrganizationController.GetOrganization(itemId);
			if (org == null)
			{
				throw new NullReferenceException("Organization not found");
			}


			var credentials = new ExchangeOnlineCredentials
			{
				UserName = "",
				Password = "",
				TenantPrincipalName = org.DefaultDomain
			};

			var exos = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);

			return exos.GetMailboxUsage(credentials, mailboxName);
		}

		/// <summary>
		/// Batch form of GetMailboxUsage. It builds the same credentials and sends all names in one
		/// server call.
		/// </summary>
		public static ExchangeOnlineMailboxUsage[] GetMailboxesUsage(int itemId, string[] mailboxesNames)
		{
			var org = OrganizationController.GetOrganization(itemId);

			if (org == null)
			{
				throw new NullReferenceException("Organization not found");
			}

			var credentials = new ExchangeOnlineCredentials
			{
				UserName = "",
				Password = "",
				TenantPrincipalName = org.DefaultDomain
			};

			var exos = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);

			return exos.GetMailboxesUsage(credentials, mailboxesNames);
		}

		/// <summary>
		/// Fetches delegation data remotely and trims it to accounts known locally.
		/// </summary>
		public static ExchangeOnlineMailboxDelegation GetMailboxDelegation(int itemId, string mailboxName)
		{
			var org = OrganizationController.GetOrganization(itemId);
			if (org == null)
			{
				throw new NullReferenceException("Organization not found");
			}


			var credentials = new ExchangeOnlineCredentials
			{
				UserName = "",
				Password = "",
				TenantPrincipalName = org.DefaultDomain
			};
			var exos = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);

			var result = exos.GetMailboxDelegation(credentials, mailboxName);

			// Mailboxes must be narrowed first, because the two filters below test against this
			// reduced list.
			result.Mailboxes = IntersectWithPremisesAccounts(itemId, result.Mailboxes, "").ToList();

			// An entry survives only if its User equals a remaining mailbox DisplayName, ignoring
			// case. For example, User "ann smith" is kept when a mailbox "Ann Smith" remains.
			result.CalendarAccessUsers = result.CalendarAccessUsers
				.Where(item => result.Mailboxes.Any(mailbox =>
					mailbox.DisplayName.Equals(item.User, StringComparison.OrdinalIgnoreCase))).ToList();

			result.ContactsAccessUsers = result.ContactsAccessUsers
				.Where(item => result.Mailboxes.Any(mailbox =>
					mailbox.DisplayName.Equals(item.User, StringComparison.OrdinalIgnoreCase))).ToList();

			return result;
		}


		public static ExchangeOnlineDistributionGroup GetExchangeOnlineDistributionGroup(int itemId, string identity)
		{
			var org = OrganizationController.GetOrganization(itemId);
			if (org == null)
			{
				throw new NullReferenceException("Organization not found");
			}
			var credentials = new ExchangeOnlineCredentials
			{
				TenantPrincipalName = org.DefaultDomain
			};

			var exos = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);

			return exos.GetExchangeOnlineDistributionGroup(credentials, identity);
		}

		/// <summary>
		/// Loads all groups, filters them by reflection on filterColumn and filterValue, sorts
		/// them, counts them, then pages. Example: with 45 groups after filtering, startRow 40 and
		/// maximumRows 20, Items holds 5 groups and TotalCount is 45. resultObj is filled inside
		/// the closure and returned after the task action finishes.
		/// </summary>
		public static ExchangeOnlineDistributionGroupsPaged GetExchangeOnlineDistributionGroups(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
		{
			var org = OrganizationController.GetOrganization(itemId);

			if (org == null)
			{
				throw new NullReferenceException("Organization not found");
			}

			var credentials = new ExchangeOnlineCredentials
			{
				TenantPrincipalName = org.DefaultDomain
			};
			var exos = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
			var resultObj = new ExchangeOnlineDistributionGroupsPaged();
			TaskManager.RunActionInsideTask("EXCHANGE_ONLINE", nameof(GetExchangeOnlineDistributionGroups), () =>
			{
				var distributionGroups = exos.GetExchangeOnlineDistributionGroups(credentials);
				var filteredDistributionGroups = SortDistributionGroups(ReflectionFilter.ApplyFilter(distributionGroups, filterColumn,
					filterValue), sortColumn);

				// TotalCount is the size of the filtered list, so paging controls match the
				// items that the filter keeps.
				resultObj.TotalCount = filteredDistributionGroups.Count();
				// The sorted sequence is deferred, so Count above and this Skip/Take each
				// enumerate it separately.
				resultObj.Items = filteredDistributionGroups
					.Skip(startRow)
					.Take(maximumRows).ToList();
			});
			return resultObj;
		}

		/// <summary>
		/// Takes a column name with an optional trailing "DESC", such as "EmailAddress DESC". That
		/// input loses " DESC", matches "emailaddress" and sorts by EmailAddress in descending
		/// order. A null or empty value sorts ascending by Name. An unrecognised column sorts
		/// ascending by DisplayName, whatever direction was asked for.
		/// </summary>
		private static IEnumerable<ExchangeOnlineDistributionGroupTableItem> SortDistributionGroups(
			IEnumerable<ExchangeOnlineDistributionGroupTableItem> distributionGroups, string sortColumnWithWay)
		{
			const string sortDescEnding = "DESC";

			if (string.IsNullOrEmpty(sortColumnWithWay))
			{
				return distributionGroups.OrderBy(t => t.Name);
			}

			var sortColumn = sortColumnWithWay;
			var sortDefinedWay = sortColumn.EndsWith(sortDescEnding);

			if (sortDefinedWay)
			{
				// The pattern removes "DESC" only when a space precedes it at the end.
				// "DisplayNameDESC" still counts as descending, but becomes the column
				// "displaynamedesc" and falls to the default branch.
				sortColumn = Regex.Replace(sortColumn, $" {sortDescEnding}$", "");
			}

			// Matching is case-insensitive, so "DisplayName" and "displayname" behave the same.
			switch (sortColumn.ToLower())
			{
				case "displayname":
					return sortDefinedWay ? distributionGroups.OrderByDescending(t => t.DisplayName) : distributionGroups.OrderBy(t => t.DisplayName);
				case "emailaddress":
					return sortDefinedWay ? distributionGroups.OrderByDescending(t => t.EmailAddress) : distributionGroups.OrderBy(t => t.EmailAddress);
				default:
					return distributionGroups.OrderBy(t => t.DisplayName);
			}
		}

		/// <summary>
		/// result is assigned only inside the closure, so it stays null unless the remote call
		/// returns.
		/// </summary>
		public static ExchangeOnlineDistributionGroupGeneralSettings GetDistributionGroupGeneralSettings(int itemId, string identity)
		{
			ExchangeOnlineDistributionGroupGeneralSettings result = null;
			TaskManager.RunActionInsideTask("EXCHANGE_ONLINE", "GET_DISTRIBUTION_GROUP_GENERAL_SETTINGS", () =>
			{
				var org = OrganizationController.GetOrganization(itemId);
				if (org == null)
				{
					throw new NullReferenceException("Organization not found");
				}
				var credentials = new ExchangeOnlineCredentials
				{
					TenantPrincipalName = org.DefaultDomain
				};
				var exos = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
				result = exos.GetDistributionGroupGeneralSettings(credentials, identity);
			});

			return result;
		}

		/// <summary>
		/// Applies the settings remotely, then copies DisplayName to the local account whose UPN
		/// equals newSettings.Name. If no local account matches, only the remote group changes.
		/// </summary>
		public static void SetDistributionGroupGeneralSettings(int itemId, ExchangeOnlineDistributionGroupGeneralSettings newSettings)
		{
			TaskManager.StartTask("EXCHANGE_ONLINE", "SET_DISTRIBUTION_GROUP_GENERAL_SETTINGS", itemId);
			try
			{
				var org = OrganizationController.GetOrganization(itemId);
				if (org == null)
				{
					throw new NullReferenceException("Organization not found");
				}
				var credentials = new ExchangeOnlineCredentials
				{
					TenantPrincipalName = org.DefaultDomain
				};
				var exos = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
				exos.SetDistributionGroupGeneralSettings(credentials, newSettings);

				var exchangeAccount = GetExchangeAccountByUpn(itemId, newSettings.Name);

				if (exchangeAccount != null)
				{
					exchangeAccount.DisplayName = newSettings.DisplayName;
					UpdateAccountAtDB(exchangeAccount);
				}

			}
			catch (Exception exception)
			{
				throw TaskManager.WriteError(exception);
			}
			finally
			{
				TaskManager.CompleteTask();
			}
		}

		/// <summary>
		/// Wraps the single address in a one-element array and sends it as an Add update, so
		/// existing members are passed to the server with UpdateType.Add rather than as a full
		/// list.
		/// </summary>
		public static void AddDistributionGroupMember(int itemId, string groupName, string mailboxPrimaryEmailAddress)
		{
			TaskManager.StartTask("EXCHANGE_ONLINE", "ADD_DISTRIBUTION_GROUP_MEMBER", itemId);
			try
			{
				var org = OrganizationController.GetOrganization(itemId);
				if (org == null)
				{
					throw new NullReferenceException("Organization not found");
				}
				var credentials = new ExchangeOnlineCredentials
				{
					TenantPrincipalName = org.DefaultDomain
				};
				var exos = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
				exos.UpdateDistributionGroupMembers(credentials, groupName,
				new[]
				{
					new ExchangeOnlineAccount
					{
						PrimaryEmailAddress = mailboxPrimaryEmailAddress
					}
				}, UpdateType.Add);
			}
			catch (Exception exception)
			{
				throw TaskManager.WriteError(exception);
			}
			finally
			{
				TaskManager.CompleteTask();
			}
		}

		/// <summary>
		/// Creates the group remotely, resets its mail flow, then stores a DistributionList account
		/// locally and adds the email address to the record AddAccountToDB returns.
		/// </summary>
		public static void CreateDistributionGroup(int itemId, ExchangeOnlineCreateDistributionGroup newGroup)
		{
			TaskManager.StartTask("EXCHANGE_ONLINE", "CREATE_DISTRIBUTION_GROUP", itemId);
			try
			{
				var org = OrganizationController.GetOrganization(itemId);
				if (org == null)
				{
					throw new NullReferenceException("Organization not found");
				}
				var credentials = new ExchangeOnlineCredentials
				{
					TenantPrincipalName = org.DefaultDomain
				};

				var exos = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
				exos.CreateDistributionGroup(credentials, newGroup);

				// The new group starts with empty accept and reject lists and sender
				// authentication turned off.
				SetDistributionGroupMailFlow(itemId, newGroup.Name, new ExchangeOnlineDistributionGroupMailFlow
				{
					AcceptAccounts = new List<ExchangeOnlineAccount>(),
					RejectAccounts = new List<ExchangeOnlineAccount>(),
					RequireSenderAuthenticationEnabled = false,
				});

				var name = OrganizationController.BuildAccountNameEx(org, newGroup.Name);

				AddAccountEmailAddress(AddAccountToDB(itemId, ExchangeAccountType.DistributionList, name, newGroup.Name,
					newGroup.Email, false, MailboxManagerActions.General, name, null), newGroup.Email);
			}
			catch (Exception exception)
			{
				TaskManager.WriteError(exception);
				// A bare throw keeps the original exception and stack trace, unlike the methods
				// that throw WriteError's result.
				throw;
			}
			finally
			{
				TaskManager.CompleteTask();
			}
		}

		/// <summary>
		/// Imports each local distribution list separately, so one failing group does not stop the
		/// rest.
		/// </summary>
		public static void ImportDistributionGroupsFromExchange(int itemId, ExchangeAccount[] groupsForImport)
		{
			TaskManager.StartTask("EXCHANGE_ONLINE", "IMPORT_DISTRIBUTION_GROUPS_FROM_EXCHANGE", itemId);
			try
			{
				var org = OrganizationController.GetOrganization(itemId);
				if (org == null)
				{
					throw new NullReferenceException("Organization not found");
				}
				var credentials = new ExchangeOnlineCredentials
				{
					TenantPrincipalName = org.DefaultDomain
				};

				var exos = GetExchangeOnlineServer(GetMosServiceId(org.PackageId), itemId);
				var errors = new List<string>();

				foreach (var groupForImport in groupsForImport)
				{
					try
					{
						var groupAccount = ExchangeServerController.GetAccountByAccountNameWoId(groupForImport.AccountName);
						var generalSettings = ExchangeServerController.GetDistributionListGeneralSettings(itemId, groupAccount.AccountId);
						// Managers are limited to accounts that GetOnlyO36AccountsWithExtData
						// returns. Each manager is identified by AzureObjectId, or by
						// UserPrincipalName when that is null or empty.
						generalSettings.ManagerAccount = GetOnlyO36AccountsWithExtData(generalSettings.ManagerAccount);

						var newGroup = new ExchangeOnlineCreateDistributionGroup
						{
							Name = groupAccount.DisplayName,
							Email = groupAccount.PrimaryEmailAddress,
							ManagedBy = generalSettings.ManagerAccount
								.Select(manager => string.IsNullOrEmpty(manager.AzureObjectId) ? manager.UserPrincipalName : manager.AzureObjectId)
								.ToList()
						};

						// The group must exist remotely before its mail flow, members and
						// addresses can be set, so these four calls keep this order.
						exos.CreateDistributionGroup(credentials, newGroup);
						SetDistributionGroupMailFlow(itemId, groupAccount, newGroup.Name);
						SetDistributionGroupMembers(itemId, generalSettings, newGroup.Name);
						SetDistributionGroupMailAddresses(itemId, groupAccount, newGroup.Name);
					}
					catch (Exception exception)
					{
						TaskManager.WriteError(exception);
						// Messages are joined with no separator. Two failures give
						// "(((Distribution list 'a' Error: x)))(((Distribution list 'b' Error:
						// y)))".
						errors.Add("(((Distribution list '" + groupForImport.AccountName + "' Error: " + exception.Message + ")))");
					}
				}

				if (errors.Any())
				{
					throw new ApplicationException(errors.Aggregate((s, s1) => s + s1));
				}
			}
			catch (Exception exception)
			{
				// Errors collected by the loop reach this catch too, so they are logged again
				// before rethrowing.
				TaskManager.WriteError(exception);
				throw;
			}
			finally
			{
				TaskManager.CompleteTask();
			}
		}

		/// <summary>
		/// Follows the Exchange proxy address convention, where the "SMTP:" prefix marks the
		/// primary address and "smtp:" marks secondary ones.
		/// </summary>
		private static void SetDistributionGroupMailAddresses(int itemId, ExchangeAccount accountOfGroup, string groupName)
		{
			var emailAddresses = ExchangeServerController.GetDistributionListEmailAddresses(itemId, accountOfGroup.AccountId)
				.Select(e => new ExchangeOnlineEmailAddress
				{
					EmailAddress = (e.IsPrimary ? "SMTP:" : "smtp:") + e.EmailAddress,
					IsPrimary = e.IsPrimary
				}).ToList();

			SetDistributionGroupEmailAddresses(itemId, groupName, emailAddresses);
		}

		/// <summary>
		/// Sends only members that pass GetOnlyO36AccountsWithExtData, each identified by
		/// UserPrincipalName. This goes through SetDistributionGroupGeneralSettings, which opens
		/// its own task and also runs that method's local account update.
		/// </summary>
		private static void SetDistributionGroupMembers(int itemId, ExchangeDistributionList generalSettings, string groupName)
		{
			var members = GetOnlyO36AccountsWithExtData(generalSettings.MembersAccounts)
				.Select(m => new ExchangeOnlineAccount
				{
					Id = m.UserPrincipalName
				}).ToList();

			SetDistributionGroupGeneralSettings(itemId, new ExchangeOnlineDistributionGroupGeneralSettings
			{
				Name = groupName,
				Notes = generalSettings.Notes,
				Members = members
			});
		}
	}
}
