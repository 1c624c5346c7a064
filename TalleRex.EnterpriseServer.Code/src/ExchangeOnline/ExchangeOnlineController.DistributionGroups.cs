/*
 * Manages distribution groups and mail-enabled security groups for a hosted organization
 * identified by itemId, combining calls to an Exchange Online service with the local account
 * database. Each remote call goes through ExecuteOnExchangeOnlineWithErrorTranslation, which hands
 * its lambda a service object and credentials. Write operations open a task-manager scope, tag it
 * with the item name and route failures through WriteError. Listing methods merge remote groups
 * with database accounts, then filter, sort and page them in ApplyFilterAndOrder. Group creation
 * runs in a fixed order: remote create, default mail flow, database account, then its email
 * address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Base.Defer;
using TalleRex.Base.Common;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.Extensions;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.Common.Enums;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.ExchangeOnlineServices.DistributionGroups;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Common.Filtering;
using Utils = TalleRex.Providers.Base.Common.Utils;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline
{
	public partial class ExchangeOnlineController : IExchangeOnlineController
	{
		private void AdjustMailboxDelegationLists(int itemId, ExchangeOnlineMailboxDelegation result)
		{
			// Mailboxes must be narrowed first, because the two access lists below are matched
			// against this narrowed list.
			result.Mailboxes = IntersectWithPremisesAccounts(itemId, result.Mailboxes).ToList();
			// Keeps an access entry only if its User equals a remaining mailbox DisplayName,
			// ignoring case. For example, if only "Ann" survives, an entry for "ann" is kept and
			// one for "Bob" is dropped.
			result.CalendarAccessUsers = result.CalendarAccessUsers.Where(item => result.Mailboxes.Exists(mailbox => mailbox.DisplayName.Equals(item.User, StringComparison.OrdinalIgnoreCase))).ToList();
			result.ContactsAccessUsers = result.ContactsAccessUsers.Where(item => result.Mailboxes.Exists(mailbox => mailbox.DisplayName.Equals(item.User, StringComparison.OrdinalIgnoreCase))).ToList();
		}

		public void RemoveMailboxFromSendAsPermissions(int itemId, string mailboxName)
		{
			ExecuteOnExchangeOnlineWithErrorTranslation(itemId, (exos, credentials) => exos.RemoveMailboxFromSendAsPermissions(credentials, mailboxName));
		}

		public ExchangeOnlineDistributionGroup GetExchangeOnlineDistributionGroup(int itemId, string identity)
		{
			return ExecuteOnExchangeOnlineWithErrorTranslation(itemId, (exos, credentials) => exos.GetExchangeOnlineDistributionGroup(credentials, identity));
		}

		public ExchangeOnlineDistributionGroupsPaged GetExchangeOnlineDistributionGroups(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
		{
			var result = new ExchangeOnlineDistributionGroupsPaged();

			// result is created outside the lambdas so that the nested callbacks can fill it and
			// the method can return it afterwards.
			ExecuteOnExchangeOnlineWithErrorTranslation(itemId, (exos, credentials) =>
			{
				_taskManager.RunActionInsideTask(ExchangeOnlineTaskSourceName, nameof(GetExchangeOnlineDistributionGroups), () =>
				{
					var onlineGroups = exos.GetExchangeOnlineDistributionGroups(credentials);

					// Database distribution lists are mapped to table rows with Alias left null,
					// so they can be merged with the online rows by email address.
					var groupsFromDb = _exchangeServerController.Value.GetAccounts(itemId, ExchangeAccountType.DistributionList)
						.Select(a => new ExchangeOnlineDistributionGroupTableItem
						{
							Alias = null,
							DisplayName = a.DisplayName,
							EmailAddress = a.PrimaryEmailAddress,
							Name = a.AccountName
						});

					ApplyFilterAndOrder(filterColumn, filterValue, sortColumn, startRow, maximumRows,
						onlineGroups, groupsFromDb, result);
				});
			});

			return result;
		}

		/// <summary>
		/// The null-conditional ToList returns null instead of throwing when the service call
		/// yields null.
		/// </summary>
		public List<ExchangeOnlineDistributionGroupTableItem> GetExchangeOnlineDistributionGroupsFromExchange(int itemId) =>
			ExecuteOnExchangeOnlineWithErrorTranslation(itemId, (exos, credentials) => exos.GetExchangeOnlineDistributionGroups(credentials))?.ToList();

		public bool DistributionGroupWithEmailAddressExists(int itemId, string emailAddress)
		{
			return ExecuteOnExchangeOnlineWithErrorTranslation(itemId, (exos, credentials) => exos.DistributionGroupWithEmailAddressExists(credentials, emailAddress));
		}

		public ExchangeOnlineDistributionGroupsPaged GetExchangeOnlineMailEnabledSecurityGroups(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
		{
			var result = new ExchangeOnlineDistributionGroupsPaged();
			// Unlike the distribution-list query, this one opens the task with StartTask and
			// fetches the online groups outside RunActionInsideTask.
			using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, nameof(GetExchangeOnlineMailEnabledSecurityGroups), itemId))
			{
				var onlineGroups = ExecuteOnExchangeOnlineWithErrorTranslation(itemId, (exos, credentials) => exos.GetMailEnabledSecurityGroups(credentials));

				var groupsFromDb = _exchangeServerController.Value.GetAccounts(itemId, ExchangeAccountType.SecurityGroup)
					.Select(a => new ExchangeOnlineDistributionGroupTableItem
					{
						Alias = null,
						DisplayName = a.DisplayName,
						EmailAddress = a.PrimaryEmailAddress,
						Name = a.AccountName
					});

				ApplyFilterAndOrder(filterColumn, filterValue, sortColumn, startRow, maximumRows,
					onlineGroups, groupsFromDb, result);

				return result;
			}
		}

		private void ApplyFilterAndOrder(string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows,
			IEnumerable<ExchangeOnlineDistributionGroupTableItem> onlineGroups, IEnumerable<ExchangeOnlineDistributionGroupTableItem> groupsFromDb, ExchangeOnlineDistributionGroupsPaged result)
		{
			var list = onlineGroups.UnionBy(groupsFromDb, g => g.EmailAddress, StringComparer.OrdinalIgnoreCase).ToList();
			var filteredGroups = ReflectionFilter.ApplyFilter(list, filterColumn, filterValue, "DisplayName", nameof(ExchangeOnlineDistributionGroupTableItem.EmailAddress)).ToList();
			var sortedGroups = SortDistributionGroups(filteredGroups, sortColumn);

			// TotalCount is taken from the filtered list, so it equals the number of rows that
			// match. For example, 40 merged groups with 3
			// matches gives TotalCount 3 and at most 3 items.
			result.TotalCount = filteredGroups.Count;
			// Paging is applied after sorting. startRow 20 with maximumRows 10 returns sorted
			// items 21 to 30, or fewer near the end.
			result.Items = sortedGroups.Skip(startRow).Take(maximumRows).ToList();
		}

		public ExchangeOnlineDistributionGroupGeneralSettings GetDistributionGroupGeneralSettings(int itemId, string identity)
		{
			return GetDistributionGroupGeneralSettingsWithoutLog(itemId, identity);
		}

		public ExchangeOnlineDistributionGroupGeneralSettings GetDistributionGroupGeneralSettingsWithoutLog(int itemId, string identity)
		{
			var settings = ExecuteOnExchangeOnlineWithErrorTranslation(itemId, (exos, credentials) => exos.GetDistributionGroupGeneralSettings(credentials, identity));

			// Members are sorted by DisplayName with the default string comparer, so a member with
			// a null name sorts first.
			settings.Members = settings.Members.OrderBy(m => m.DisplayName).ToList();

			foreach (var member in settings.Members)
			{
				// Four recipient types map to selector groups. For example, SharedMailbox becomes
				// SharedMailbox. Any other type keeps its existing SelectorGroupType. The casts
				// give every arm the nullable type of the default arm.
				member.SelectorGroupType = member.TypeDetails switch
				{
					ExchangeOnlineRecipientTypeDetails.MailUser =>
						(ExchangeOnlineAccountSelectorGroupType?)ExchangeOnlineAccountSelectorGroupType.Users,
					ExchangeOnlineRecipientTypeDetails.SharedMailbox =>
						(ExchangeOnlineAccountSelectorGroupType?)ExchangeOnlineAccountSelectorGroupType.SharedMailbox,
					ExchangeOnlineRecipientTypeDetails.MailUniversalSecurityGroup =>
						(ExchangeOnlineAccountSelectorGroupType?)ExchangeOnlineAccountSelectorGroupType.SecurityGroups,
					ExchangeOnlineRecipientTypeDetails.MailUniversalDistributionGroup =>
						(ExchangeOnlineAccountSelectorGroupType?)ExchangeOnlineAccountSelectorGroupType.DistributionLists,
					_ => member.SelectorGroupType
				};
			}

			return settings;
		}

		public void SetDistributionGroupGeneralSettings(int itemId, ExchangeOnlineDistributionGroupGeneralSettings newSettings)
		{
			using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "SET_DISTRIBUTION_GROUP_GENERAL_SETTINGS", itemId))
			{
				LogExtension.SetItemName(newSettings.Name, _taskManager);
				try
				{
					// The remote update runs first. If it throws, the database display name below
					// stays unchanged.
					ExecuteOnExchangeOnlineWithErrorTranslation(itemId,
						(exos, credentials) => exos.SetDistributionGroupGeneralSettings(credentials, newSettings));
					// The local account is looked up by newSettings.Name, and only its DisplayName
					// is copied when a match exists.
					var exchangeAccount = GetExchangeAccountByUpn(itemId, newSettings.Name);
					if (exchangeAccount != null)
					{
						exchangeAccount.DisplayName = newSettings.DisplayName;
						UpdateAccountAtDB(exchangeAccount);
					}
				}
				catch (Exception ex)
				{
					// WriteError returns the exception that is thrown here.
					throw _taskManager.WriteError(ex);
				}
			}
		}

		public void SetDistributionGroupManagers(int itemId, string identity, ExchangeOnlineAccount[] managedBy)
		{
			// Here the try encloses the task scope. Failures from StartTask are caught too, and
			// WriteError runs after the task has been disposed.
			try
			{
				using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "SET_DISTRIBUTION_GROUP_MEMBERS", itemId))
				{
					LogExtension.SetItemName(identity, _taskManager);
					ExecuteOnExchangeOnlineWithErrorTranslation(itemId, (exos, credentials) =>
						exos.SetDistributionGroupManagers(credentials, identity, managedBy));
				}
			}
			catch (Exception ex)
			{
				throw _taskManager.WriteError(ex);
			}
		}

		public void AddDistributionGroupMember(int itemId, string groupName, string mailboxPrimaryEmailAddress)
		{
			using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "ADD_DISTRIBUTION_GROUP_MEMBER", itemId))
			{
				LogExtension.SetItemName(groupName, _taskManager);
				try
				{
					// The named arguments set maximumRetryCount 6, a 20000 ms timeout and retryOn
					// text "Couldn't find object". The member is sent as a single account carrying
					// only PrimaryEmailAddress, with UpdateType.Add.
					Utils.RepeatingRunAttempts(maximumRetryCount: 6, timeoutInMilliseconds: 20000, retryOn: "Couldn't find object",
						() => ExecuteOnExchangeOnlineWithErrorTranslation(itemId, (exos, credentials) => exos.UpdateDistributionGroupMembers(credentials, groupName,
							new[] { new ExchangeOnlineAccount() { PrimaryEmailAddress = mailboxPrimaryEmailAddress } }, UpdateType.Add)));
				}
				catch (Exception ex)
				{
					// An "already a member" message is written as a warning and swallowed, so
					// adding an existing member does not fail the call. Any other error is thrown.
					if (ex.Message.Contains("already a member of the group", StringComparison.InvariantCultureIgnoreCase))
					{
						_taskManager.WriteWarning(ex.Message);
					}
					else
					{
						throw _taskManager.WriteError(ex);
					}
				}
			}
		}

		public void CreateDistributionGroup(int itemId, ExchangeOnlineCreateDistributionGroup newGroup)
		{
			using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "CREATE_DISTRIBUTION_GROUP", itemId))
			{
				LogExtension.SetItemName(newGroup?.Name, _taskManager);
				try
				{
					// GroupType Group is paired with ExchangeAccountType.DistributionList. A null
					// newGroup throws at this assignment, and that exception is written and
					// rethrown.
					newGroup.GroupType = DistributionGroupType.Group;
					CreateDistributionGroup(itemId, newGroup, ExchangeAccountType.DistributionList);
				}
				catch (Exception ex)
				{
					_taskManager.WriteError(ex);
					// The bare throw rethrows the original exception with its stack, after
					// WriteError has recorded it.
					throw;
				}
			}
		}

		public void CreateMailEnabledSecurityGroup(int itemId, ExchangeOnlineCreateDistributionGroup newGroup)
		{
			using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "CREATE_MAIL_ENABLED_SECURITY_GROUP", itemId))
			{
				LogExtension.SetItemName(newGroup?.Name, _taskManager);
				try
				{
					// GroupType Security is paired with ExchangeAccountType.SecurityGroup, which
					// decides how the account is stored in the database.
					newGroup.GroupType = DistributionGroupType.Security;
					CreateDistributionGroup(itemId, newGroup, ExchangeAccountType.SecurityGroup);
				}
				catch (Exception ex)
				{
					_taskManager.WriteError(ex);
					throw;
				}
			}
		}

		private void CreateDistributionGroup(int itemId, ExchangeOnlineCreateDistributionGroup newGroup, ExchangeAccountType exchangeAccountType)
		{
			// The organization is resolved before any remote call, so a missing organization stops
			// the method before anything is created.
			var org = GetOrganizationOrException(itemId);

			ExecuteOnExchangeOnlineWithErrorTranslation(itemId, (exos, credentials) => exos.CreateDistributionGroup(credentials, newGroup));
			// The new group gets a mail flow with empty accept and reject lists and
			// RequireSenderAuthenticationEnabled false. If this or a later step throws, the group
			// already created online remains.
			SetDistributionGroupMailFlow(itemId, newGroup.Name, new ExchangeOnlineDistributionGroupMailFlow()
			{
				AcceptAccounts = new List<ExchangeOnlineAccount>(),
				RejectAccounts = new List<ExchangeOnlineAccount>(),
				RequireSenderAuthenticationEnabled = false
			});
			// accountName is built from the organization and the group name, and is passed to
			// AddAccountToDB in two argument positions.
			var accountName = _organizationController.Value.BuildAccountNameEx(org, newGroup.Name);
			var accountId = AddAccountToDB(
				itemId,
				exchangeAccountType,
				accountName,
				newGroup.Name,
				newGroup.Email,
				false,
				0,
				accountName, null, 0, null, null, null);

			// The email address is attached using the id returned by AddAccountToDB, so it must
			// come after the account insert.
			AddDistributionGroupEmailAddress(accountId, newGroup.Email);
		}
	}
}
