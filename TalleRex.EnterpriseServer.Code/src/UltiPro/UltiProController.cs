/*
 * Synchronizes organization user and location records with an HR service, and raises deletion
 * tickets for employees it reports as terminated or on leave. SyncTalleRexDataWithUltiPro visits
 * every organization. For each one with sync enabled, it reads locations, employments, persons and
 * departments through UltiProApiClient and merges them into UltiProUserData rows. It then updates
 * matched accounts, flags accounts with no active HR match, and disables or tickets accounts whose
 * HR status is terminated or leave. One result list is passed through all methods and gathers an
 * item per change, warning or error, while the same text goes to the task log. Test mode computes
 * and reports the same changes but skips most writes, and ticket state is kept in the
 * UkgDeleteUserTickets table.
 */
using System;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Base.Extensions;
using NodaTime;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.UltiPro
{
	/// <summary>
	/// Every dependency is injected through the constructor. Apart from these references, the only
	/// state is the default country code, which is read once at construction.
	/// </summary>
	public class UltiProController : IUltiProController
	{
		private readonly IOrganizationController _organizationController;
		private readonly IExchangeServerController _exchangeServerController;
		private readonly IMicrosoftOnlineServicesController _microsoftOnlineServicesController;
		private readonly IUserController _userController;
		private readonly ITaskManager _taskManager;
		private readonly IDataProvider _dataProvider;
		private readonly IDbContextFactory _dbContextFactory;
		private readonly IConnectWisePolicy _connectWisePolicy;
		private readonly IConnectWiseController _connectWiseController;
		private readonly IClock _clock;
		private readonly IAzureIndexTicketImporter _azureIndexTicketImporter;
		/// <summary>
		/// Passed to phone formatting together with the account's country. It is null when no
		/// system controller was given.
		/// </summary>
		private readonly string _defaultCountryCode;

		/// <summary>
		/// systemController is used only here, to read the default country once, and is not kept. A
		/// later change to that setting is not seen by this instance.
		/// </summary>
		public UltiProController(IOrganizationController organizationController, IExchangeServerController exchangeServerController, IMicrosoftOnlineServicesController microsoftOnlineServicesController,
			IUserController userController, ITaskManager taskManager, IDataProvider dataProvider, ISystemController systemController, IDbContextFactory dbContextFactory,
			IConnectWisePolicy connectWisePolicy, IConnectWiseController connectWiseController, IClock clock, IAzureIndexTicketImporter azureIndexTicketImporter)
		{
			_organizationController = organizationController;
			_exchangeServerController = exchangeServerController;
			_microsoftOnlineServicesController = microsoftOnlineServicesController;
			_userController = userController;
			_taskManager = taskManager;
			_dataProvider = dataProvider;
			_dbContextFactory = dbContextFactory;
			_connectWisePolicy = connectWisePolicy;
			_connectWiseController = connectWiseController;
			_clock = clock;
			_azureIndexTicketImporter = azureIndexTicketImporter;
			_defaultCountryCode = systemController?.GetDefaultCountry();
		}

		/// <summary>
		/// The same text is written as a task warning and as the first result item, so the output
		/// of a dry run can be told apart from a real one.
		/// </summary>
		public static string TestModeOnlyDisplayChanges => "Test Mode. Only display changes.";

		/// <summary>
		/// Returns one flat list of result items for all organizations, told apart by their item
		/// id. skipAfterHours is only passed down to ticket import.
		/// </summary>
		public IList<UltiProSyncResultItem> SyncTalleRexDataWithUltiPro(bool testMode, bool skipAfterHours)
		{
			List<UltiProSyncResultItem> result = new List<UltiProSyncResultItem>();

			if (testMode)
			{
				_taskManager.WriteWarning(TestModeOnlyDisplayChanges);
				// The marker item uses item id 0 and an empty identity, and carries no user data.
				result.Add(new UltiProSyncResultItem(0, "", TestModeOnlyDisplayChanges, null, null));
			}

			// Each organization is synced on its own. SyncTalleRexDataWithUltiProForOrg catches
			// every error except cancellation, so one failing organization does not stop the rest.
			_organizationController.ProcessActionForAllOrganizations(1, (itemId, userId, packageId) =>
			{
				// Checked before each organization, so a cancelled task stops between
				// organizations.
				_taskManager.InterruptionPoint();
				SyncTalleRexDataWithUltiProForOrg(testMode, itemId, result, skipAfterHours);
			});

			return result;
		}

		/// <summary>
		/// Runs one organization's steps in a fixed order. Locations are synced first, so user sync
		/// sees the updated location list. Active HR rows then update accounts, and every
		/// non-deleted account is checked for a missing or inactive HR match. Last, terminated and
		/// leave rows are handled for disabling and tickets.
		/// </summary>
		private void SyncTalleRexDataWithUltiProForOrg(bool testMode, int itemId, ICollection<UltiProSyncResultItem> result, bool skipAfterHours)
		{
			try
			{
				OrganizationGeneralSettings organizationSettings = _organizationController.GetOrganizationGeneralSettings(itemId);
				// Missing settings are treated like sync turned off, and the organization is
				// skipped without any result item.
				bool isUltimateSyncEnabled = organizationSettings != null && organizationSettings.UltimateSyncEnabled;
				if (!isUltimateSyncEnabled)
				{
					return;
				}

				// Opened only for enabled organizations, so a skipped organization leaves no task
				// entry.
				using (_taskManager.StartTask("ORGANIZATION", "SyncUltiProDataForOrganization"))
				{
					_taskManager.WriteParameter("ItemId", itemId);

					// Fetched even when location sync is off, because GetUltiProUsersData attaches
					// the matching HR location to each row.
					UkgLocation[] locations = GetActiveLocations(itemId);
					// Stays empty unless location sync is on. The user-level location methods
					// check the same setting and return early, so they never search the empty
					// list.
					List<OrganizationLocation> orgLocations = new List<OrganizationLocation>();
					if (organizationSettings.SyncLocationWithUltimate)
					{
						orgLocations = _organizationController.GetOrganizationLocations(itemId);
						SyncLocations(locations, orgLocations, itemId, testMode, result);
					}

					IList<UltiProUserData> usersData = GetUltiProUsersData(itemId, locations);
					// Only users and online mailboxes are synced; other account types are never modified.
					List<OrganizationUser> users = _organizationController.GetOrganizationAccounts(itemId)
						.Where(u => u.AccountType.IsUserOrOnlineMailbox())
						.ToList();

					// Only rows with status code "A" or "L" update account data. Any other code,
					// including null, goes to the inactive set below.
					foreach (var ultiProUserData in usersData.Where(e => e.EmployeeStatusCode == "A" || e.EmployeeStatusCode == "L"))
					{
						_taskManager.InterruptionPoint();
						SyncTalleRexDataWithUltiProForUser(testMode, itemId, result, users, ultiProUserData, organizationSettings, orgLocations);
					}

					// This is the complement of the filter above, so each HR row lands in exactly
					// one of the two sets.
					var usersFromUltiProNotActive = usersData.Where(e => e.EmployeeStatusCode != "A" && e.EmployeeStatusCode != "L").ToArray();

					// Accounts already marked as deleted users are left out of the missing and
					// inactive checks.
					foreach (var user in users.Where(u => u.AccountType != ExchangeAccountType.DeletedUser))
					{
						CheckUserUltiProFailCases(itemId, result, usersData, user, usersFromUltiProNotActive, organizationSettings);
					}

					// This selection goes by the EmployeeStatus property, not by
					// EmployeeStatusCode as the two sets above do.
					var usersFromUltiProDeleted = usersData.Where(e =>
						e.EmployeeStatus == EmployeeStatus.Terminated ||
						e.EmployeeStatus == EmployeeStatus.LeaveOfAbsence);

					ProcessUkgDeletedUsers(testMode, itemId, result, usersFromUltiProDeleted, users, organizationSettings, skipAfterHours);
				}
			}
			catch (OperationCanceledException)
			{
				throw;
			}
			catch (Exception ex)
			{
				// The failure is reported as one error item whose identity names the item id.
				// Changes already applied to earlier users in this organization stay in place.
				result.Add(new UltiProSyncResultItem(itemId, $"OrgItemId = {itemId}", null, ex.Message, null));
				_taskManager.WriteError(ex, $"ItemId = {itemId}");
			}
		}

		/// <summary>
		/// Handles each terminated or leave row that matches an account by primary email or user
		/// principal name. It may disable the account and may record a deletion ticket, and each
		/// action has its own setting per status. Rows that match no account are skipped without a
		/// result item.
		/// </summary>
		private void ProcessUkgDeletedUsers(bool testMode, int itemId, ICollection<UltiProSyncResultItem> result,
			IEnumerable<UltiProUserData> usersFromUltiProDeleted, List<OrganizationUser> users,
			OrganizationGeneralSettings organizationSettings, bool skipAfterHours)
		{
			// Stored tickets whose accounts are already gone are closed before any new ticket is
			// created. This is skipped in test mode because it changes ticket and database state.
			// The cleanup reads every stored ticket, not only this organization's.
			if (!testMode)
			{
				CloseCompletedUkgDeleteUserTickets();
			}

			foreach (UltiProUserData ultiProUserData in usersFromUltiProDeleted)
			{
				_taskManager.InterruptionPoint();

				// Uses the same case-insensitive email or user principal name match as
				// SyncTalleRexDataWithUltiProForUser.
				OrganizationUser user = users.Find(u =>
					u.PrimaryEmailAddress.EqualsCI(ultiProUserData.EmailAddress) ||
					u.UserPrincipalName.EqualsCI(ultiProUserData.EmailAddress));
				if (user is null)
				{
					continue;
				}

				try
				{
					// Fetched once per user and used only for ticket creation. If this call fails,
					// the user goes to the catch below with nothing disabled.
					ExchangeAccount account = _exchangeServerController.GetAccount(itemId, user.AccountId);
					string ticketCommentTemplate;

					// Example: a Terminated row enters this block only with
					// AllowDisableUkgTerminatedUser on, and a LeaveOfAbsence row only with
					// AllowDisableUkgLeaveUser on.
					if (ultiProUserData.EmployeeStatus == EmployeeStatus.Terminated && organizationSettings.AllowDisableUkgTerminatedUser ||
						ultiProUserData.EmployeeStatus == EmployeeStatus.LeaveOfAbsence && organizationSettings.AllowDisableUkgLeaveUser)
					{
						using (var db = _dbContextFactory.Create())
						{
							// When the account has no settings row, it counts as having no
							// exclusion, so the account is disabled.
							var excludeDisableUser = db.ExchangeAccountUkgSettings.Find(user.AccountId)?.DoNotDisableUserOnUkgStatus ?? false;
							if (!excludeDisableUser)
							{
								if (!testMode)
								{
									_organizationController.DisableOrganizationUserAccount(itemId, user.UserPrincipalName);
								}

								// The message is produced in test mode too, with the "TestMode: "
								// prefix, so a dry run lists every account that would be disabled.
								string message = (testMode ? "TestMode: " : "") +
								                 $"{user.UserPrincipalName}. |" +
								                 $"This CYNEDEX user was disabled by UKG Settings";

								AddMessageToResult(result, itemId, user.UserPrincipalName, message, ultiProUserData);
							}
							else
							{
								string message = $"{user.UserPrincipalName}. |" +
								                 $"This CYNEDEX user was not disabled by UKG Settings because has exclusion turned on";

								AddMessageToResult(result, itemId, user.UserPrincipalName, message, ultiProUserData);
							}
						}
					}

					// Ticket creation does not depend on the disable step. An account with the
					// exclusion flag can still get a ticket.
					if (ultiProUserData.EmployeeStatus == EmployeeStatus.Terminated &&
					    organizationSettings.CreateUkgTicketForTerminatedUser)
					{
						// The doubled braces leave a literal {0} in the template.
						// CreateUkgDeleteUserTicket and the message below fill it with the user
						// principal name.
						ticketCommentTemplate = $"Confirm Deletion: User ({{0}}) is in \"Terminated\" state " +
						                        $" from UKG and has been disabled";

						if (!testMode)
						{
							CreateUkgDeleteUserTicket(account, ticketCommentTemplate, skipAfterHours);
						}
						// This message is added whether CreateUkgDeleteUserTicket created a
						// ticket, found a stored one or returned 0.
						string message = $"{(testMode ? "TestMode: " : "")}{user.UserPrincipalName}. |" +
						                 $"ConnectWise ticket '{string.Format(ticketCommentTemplate, user.UserPrincipalName)}' was created or already exists";

						AddMessageToResult(result, itemId, user.UserPrincipalName, message, ultiProUserData);
					}

					if (ultiProUserData.EmployeeStatus == EmployeeStatus.LeaveOfAbsence &&
					    organizationSettings.CreateUkgTicketForLeaveUser)
					{
						// Leave rows use the same CreateUkgDeleteUserTicket as terminated rows. It
						// looks up stored tickets by account id alone, so an account that already
						// has one gets no second ticket, whatever its status.
						ticketCommentTemplate = $"Confirm Deletion: User ({{0}}) is in \"Leave of Absence\" state " +
						                        $" from UKG and has been disabled";

						if (!testMode)
						{
							CreateUkgDeleteUserTicket(account, ticketCommentTemplate, skipAfterHours);
						}

						string message = $"{(testMode ? "TestMode: " : "")}{user.UserPrincipalName}. |" +
						                 $"ConnectWise ticket '{string.Format(ticketCommentTemplate, user.UserPrincipalName)}' was created or already exists";

						AddMessageToResult(result, itemId, user.UserPrincipalName, message, ultiProUserData);
					}
				}
				catch (Exception ex)
				{
					// A failure for one user is reported in the result, and the loop goes on to
					// the next row.
					string message = (testMode ? "TestMode: " : "") + user.UserPrincipalName + ". |" + ex.Message;
					AddMessageToResult(result, itemId, user.UserPrincipalName, message, ultiProUserData);
				}
			}
		}

		/// <summary>
		/// Updates each organization location whose code matches an HR location code, compared
		/// case-insensitively. HR codes with no organization location are reported, and
		/// organization locations with no HR match are left untouched.
		/// </summary>
		private void SyncLocations(UkgLocation[] ukgLocations, List<OrganizationLocation> orgLocations, int itemId,
			bool testMode, ICollection<UltiProSyncResultItem> result)
		{
			foreach (var ukgLocation in ukgLocations)
			{
				var orgLocation = orgLocations.Find(l => l.LocationCode.EqualsCI(ukgLocation.LocationCode));
				if (orgLocation is null)
				{
					var message = "Location with Code '" + ukgLocation.LocationCode + "' not exists in TalleRex.";
					// A stub UltiProUserData carries the location, so the result item shows which
					// HR location the message is about.
					LogSuccessResult(new UltiProUserData {Location = ukgLocation, LocationCode = ukgLocation.LocationCode}, result, message, itemId);
					continue;
				}

				// Fields are copied onto orgLocation in memory in both modes. In test mode the
				// list passed on to user sync therefore already holds the HR values, though
				// nothing is saved.
				ChangeAndLogLocation(itemId, result, orgLocation, ukgLocation);

				if (!testMode)
				{
					// Saved for every matched location, whether or not ChangeAndLogLocation found
					// a difference.
					_organizationController.UpdateOrganizationLocation(itemId, orgLocation, false);
				}
			}
		}

		/// <summary>
		/// Compares six location fields case-insensitively. For each one that differs, it logs the
		/// old and new value and then assigns the HR value. A difference only in letter case counts
		/// as equal and is not copied.
		/// </summary>
		private void ChangeAndLogLocation(int itemId, ICollection<UltiProSyncResultItem> result, OrganizationLocation orgLocation, UkgLocation ukgLocation)
		{
			// Each log line is written before its assignment so it can quote the old value.
			if (!orgLocation.LocationName.EqualsCI(ukgLocation.Description))
			{
				string description = $"Location with Id '{orgLocation.LocationId}'. " +
				                     $"Name will be changed from '{orgLocation.LocationName}' to '{ukgLocation.Description}'.";
				LogSuccessResult(new UltiProUserData {Location = ukgLocation, LocationCode = ukgLocation.LocationCode}, result, description, itemId);
				orgLocation.LocationName = ukgLocation.Description;
			}
			if (!orgLocation.Address.EqualsCI(ukgLocation.AddressLine1))
			{
				string description = $"Location with Id '{orgLocation.LocationId}'. " +
				                     $"AddressLine1 will be changed from '{orgLocation.Address}' to '{ukgLocation.AddressLine1}'.";
				LogSuccessResult(new UltiProUserData {Location = ukgLocation, LocationCode = ukgLocation.LocationCode}, result, description, itemId);
				orgLocation.Address = ukgLocation.AddressLine1;
			}
			if (!orgLocation.Address2.EqualsCI(ukgLocation.AddressLine2))
			{
				string description = $"Location with Id '{orgLocation.LocationId}'. " +
				                     $"AddressLine2 will be changed from '{orgLocation.Address2}' to '{ukgLocation.AddressLine2}'.";
				LogSuccessResult(new UltiProUserData {Location = ukgLocation, LocationCode = ukgLocation.LocationCode}, result, description, itemId);
				orgLocation.Address2 = ukgLocation.AddressLine2;
			}
			if (!orgLocation.City.EqualsCI(ukgLocation.City))
			{
				string description = $"Location with Id '{orgLocation.LocationId}'. " +
				                     $"City will be changed from '{orgLocation.City}' to '{ukgLocation.City}'.";
				LogSuccessResult(new UltiProUserData {Location = ukgLocation, LocationCode = ukgLocation.LocationCode}, result, description, itemId);
				orgLocation.City = ukgLocation.City;
			}
			if (!orgLocation.State.EqualsCI(ukgLocation.State))
			{
				string description = $"Location with Id '{orgLocation.LocationId}'. " +
				                     $"State will be changed from '{orgLocation.State}' to '{ukgLocation.State}'.";
				LogSuccessResult(new UltiProUserData {Location = ukgLocation, LocationCode = ukgLocation.LocationCode}, result, description, itemId);
				orgLocation.State = ukgLocation.State;
			}
			if (!orgLocation.Zip.EqualsCI(ukgLocation.ZipOrPostalCode))
			{
				string description = $"Location with Id '{orgLocation.LocationId}'. " +
				                     $"ZipOrPostalCode will be changed from '{orgLocation.Zip}' to '{ukgLocation.ZipOrPostalCode}'.";
				LogSuccessResult(new UltiProUserData {Location = ukgLocation, LocationCode = ukgLocation.LocationCode}, result, description, itemId);
				orgLocation.Zip = ukgLocation.ZipOrPostalCode;
			}
		}

		/// <summary>
		/// Makes two independent checks on one account. The first asks whether any HR row has its
		/// primary email or user principal name. The second asks whether it matches a row with an
		/// inactive status code. Each check stores a status in the account's custom data and adds a
		/// result line. There is no test-mode check here, so the custom data is written in both
		/// modes.
		/// </summary>
		private void CheckUserUltiProFailCases(int itemId, ICollection<UltiProSyncResultItem> result,
			IEnumerable<UltiProUserData> usersFromUltiPro, OrganizationUser user,
			IEnumerable<UltiProUserData> usersFromUltiProNotActive, OrganizationGeneralSettings organizationSettings)
		{
			if (usersFromUltiPro.All(uu =>
				!uu.EmailAddress.EqualsCI(user.PrimaryEmailAddress) && !uu.EmailAddress.EqualsCI(user.UserPrincipalName)))
			{
				// Returning here skips nothing from the second check. A user with no match in the
				// full HR list cannot match its inactive subset either.
				OrganizationUser userAd = GetUserGeneralSettingsIfInAd(itemId, user, result);
				if (userAd is null)
				{
					return;
				}

				// NoMatch is stored through SetEmployeeStatus, the same helper GetUserNewData
				// uses, and the organization settings decide where it goes.
				userAd.SetEmployeeStatus(organizationSettings, EmployeeStatus.NoMatch);
				// UpdateUserCustomData takes all ten values, so any value SetEmployeeStatus did
				// not change is passed back as read.
				_organizationController.UpdateUserCustomData(itemId, userAd.AccountId, userAd.Custom1, userAd.Custom2, userAd.Custom3,
					userAd.Custom4, userAd.Custom5, userAd.Custom6, userAd.Custom7, userAd.Custom8, userAd.Custom9,
					userAd.Custom10);

				var message = $"{user.UserPrincipalName}. |" + "This CYNEDEX user does not exist in UltiPro.";
				AddMessageToResult(result, itemId, user.UserPrincipalName, message,
					new UltiProUserData
					{
						EmailAddress = user.PrimaryEmailAddress,
						FirstName = user.FirstName,
						LastName = user.LastName,
						EmployeeStatusCode = "NoMatch"
					});
			}

			// If several inactive rows share the email, only the first one is used.
			var ultiProUserDataNotActive = usersFromUltiProNotActive
				.FirstOrDefault(uu =>
					uu.EmailAddress.EqualsCI(user.PrimaryEmailAddress) ||
					uu.EmailAddress.EqualsCI(user.UserPrincipalName));
			if (ultiProUserDataNotActive != null)
			{
				// Resolving user general settings requires a live Active Directory account.
				// Orphaned CYNEDEX user rows (record exists, AD object gone) must not abort the whole org sync -
				// skip saving the UltiProStatus for that row and carry on.
				OrganizationUser userAd = GetUserGeneralSettingsIfInAd(itemId, user, result);
				if (userAd is null)
				{
					return;
				}

				// The stored status is the row's EmployeeStatus, while the message quotes its raw
				// EmployeeStatusCode.
				userAd.SetEmployeeStatus(organizationSettings, ultiProUserDataNotActive.EmployeeStatus);
				_organizationController.UpdateUserCustomData(itemId, userAd.AccountId, userAd.Custom1, userAd.Custom2,
					userAd.Custom3, userAd.Custom4, userAd.Custom5, userAd.Custom6, userAd.Custom7, userAd.Custom8,
					userAd.Custom9, userAd.Custom10);

				var message = $"{user.UserPrincipalName}. |" +
				              $"This CYNEDEX user exists in UltiPro " +
				              $"with EmployeeStatusCode='{ultiProUserDataNotActive.EmployeeStatusCode}'.";
				AddMessageToResult(result, itemId, user.UserPrincipalName, message, ultiProUserDataNotActive);
			}
		}

		/// <summary>
		/// Returns the account's general settings, or returns null after a warning and a result
		/// line when the lookup fails because the directory object is missing. Any other exception
		/// propagates up to SyncTalleRexDataWithUltiProForOrg, which ends that organization's run
		/// with an error item.
		/// </summary>
		private OrganizationUser GetUserGeneralSettingsIfInAd(int itemId, OrganizationUser user,
			ICollection<UltiProSyncResultItem> result)
		{
			try
			{
				return _organizationController.GetUserGeneralSettings(itemId, user.AccountId);
			}
			catch (Exception ex) when (IsAdUserNotFound(ex))
			{
				// Orphaned CYNEDEX user (AD object missing) - warn, report in the result and skip it.
				string message = $"{user.UserPrincipalName}. |" +
				                 "This CYNEDEX user has no Active Directory account (stale record); its UltiPro status was not saved.";
				_taskManager.WriteWarning(message);
				AddMessageToResult(result, itemId, user.UserPrincipalName, message,
					new UltiProUserData
					{
						EmailAddress = user.PrimaryEmailAddress,
						FirstName = user.FirstName,
						LastName = user.LastName
					});
				return null;
			}
		}

		/// <summary>
		/// Detects a missing directory object by message text rather than by exception type. It
		/// walks the exception and each inner exception, and returns true at the first message
		/// containing "ItemNotFoundException", compared case-sensitively. Example: a wrapper whose
		/// inner exception has that text returns true, and a chain without it returns false.
		/// </summary>
		private static bool IsAdUserNotFound(Exception ex)
		{
			for (Exception e = ex; e != null; e = e.InnerException)
			{
				if (e.Message.Contains("ItemNotFoundException", StringComparison.Ordinal))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Matches the HR row to an account by primary email or user principal name and updates
		/// that account. If nothing matches, it reports the row, with one message when the row has
		/// an email and another when it has none.
		/// </summary>
		private void SyncTalleRexDataWithUltiProForUser(bool testMode, int itemId, ICollection<UltiProSyncResultItem> result,
			List<OrganizationUser> users, UltiProUserData ultiProUserData, OrganizationGeneralSettings organizationSettings, List<OrganizationLocation> orgLocations)
		{
			OrganizationUser user = users.Find(u =>
				u.PrimaryEmailAddress.EqualsCI(ultiProUserData.EmailAddress) ||
				u.UserPrincipalName.EqualsCI(ultiProUserData.EmailAddress));
			if (user != null)
			{
				SaveUltiProUserData(itemId, user.AccountId, ultiProUserData, organizationSettings, result, testMode, orgLocations);
			}
			else if (!string.IsNullOrEmpty(ultiProUserData.EmailAddress))
			{
				string message = $"{ultiProUserData.EmailAddress} | {ultiProUserData.FirstName} {ultiProUserData.LastName}. |" +
				                 $"This user does not exist in CYNEDEX Active users list.";

				AddMessageToResult(result, itemId, ultiProUserData.EmailAddress, message, ultiProUserData);
			}
			else
			{
				var message = $"'{ultiProUserData.FirstName} {ultiProUserData.LastName}'. |" +
				              $"User is missed because Primary email is empty.";

				AddMessageToResult(result, itemId, ultiProUserData.EmailAddress, message, ultiProUserData);
			}
		}

		/// <summary>
		/// Adds a result item that has the message and no error text, and writes the same message
		/// to the task log.
		/// </summary>
		private void AddMessageToResult(ICollection<UltiProSyncResultItem> result, int itemId, string userIdentity, string message, UltiProUserData ultiProUserData)
		{
			result.Add(new UltiProSyncResultItem(itemId, userIdentity, message, null, ultiProUserData));
			_taskManager.Write(message);
		}

		/// <summary>
		/// Builds a new client from the organization's stored API settings on each call. No client
		/// is kept between calls.
		/// </summary>
		private UkgLocation[] GetActiveLocations(int itemId)
		{
			var organizationGeneralSettings = _organizationController.GetOrganizationGeneralSettings(itemId);
			UltiProApiClient client = new UltiProApiClient(organizationGeneralSettings.UltimateApiBaseUrl,
				organizationGeneralSettings.UltimateApiKey,
				organizationGeneralSettings.UltimateApiUserName,
				organizationGeneralSettings.UltimateApiPassword);
			var locations = client.GetActiveLocations();

			return locations;
		}

		/// <summary>
		/// Joins the three HR data sets into one row per employment record. Each call builds its
		/// own client and calls three client methods, so nothing is reused from earlier calls.
		/// </summary>
		public IList<UltiProUserData> GetUltiProUsersData(int itemId, UkgLocation[] ukgLocations)
		{

			var organizationGeneralSettings = _organizationController.GetOrganizationGeneralSettings(itemId);
			UltiProApiClient client = new UltiProApiClient(organizationGeneralSettings.UltimateApiBaseUrl, 
				organizationGeneralSettings.UltimateApiKey, 
				organizationGeneralSettings.UltimateApiUserName,
				organizationGeneralSettings.UltimateApiPassword);
			var employmentsData = client.GetEmploymentsDetails();
			var personsData = client.GetPersonsDetails();
			var departments = client.GetDepartmentOrgLevels();
			var result = new List<UltiProUserData>();

			foreach (var employmentDetails in employmentsData)
			{
				// When no person record exists, an empty PersonDetails is used, so the email is
				// null. SyncTalleRexDataWithUltiProForUser then reports the row as having an empty
				// primary email.
				var person = personsData.TryGetValue(employmentDetails.EmployeeId, out var personVal)
					? personVal
					: new PersonDetails();

				// The manager is looked up in the same person dictionary by SupervisorId. A null
				// id is replaced by an empty key so the lookup never receives null. When nothing
				// is found, an empty PersonDetails leaves the manager email unset.
				var manager = personsData.TryGetValue(employmentDetails.SupervisorId ?? "", out var managerVal)
					? managerVal
					: new PersonDetails();

				var department = departments.TryGetValue(employmentDetails.OrgLevel2Code ?? "", out var departmentVal)
					? departmentVal
					: new DepartmentOrgLevel();

				// A found level-3 department wins. Otherwise the level-2 result is used, and if
				// neither is found the empty DepartmentOrgLevel supplies the description. Example:
				// level-2 code found and level-3 code null gives the level-2 description.
				var departmentFinal = departments.TryGetValue(employmentDetails.OrgLevel3Code ?? "", out var departmentValFinal)
					? departmentValFinal
					: department;

				// Matched case-insensitively on location code. The result is null when the HR
				// location list has no such code.
				var ukgLocation = Array.Find(ukgLocations,
					l => l.LocationCode.EqualsCI(employmentDetails.LocationCode));

				// MobilePhone is taken from the person's HomePhone. GetMobilePhone later keeps the
				// stored number when HomePhoneIsPrivate is set.
				result.Add(new UltiProUserData
				{
					EmailAddress = person.EmailAddress,
					AlternateEmail = person.EmailAddressAlternate,
					BirthDate = person.DateOfBirth,
					HireDate = employmentDetails.LastHireDate,
					WorkPhone = employmentDetails.WorkPhoneNumber,
					ManagerEmail = manager.EmailAddress,
					EmployeeNumber = employmentDetails.EmployeeNumber,
					EmployeeId = employmentDetails.EmployeeId,
					FirstName = person.FirstName,
					LastName = person.LastName,
					MobilePhone = person.HomePhone,
					OrgLevel2Code = employmentDetails.OrgLevel2Code,
					OrgLevel3Code = employmentDetails.OrgLevel3Code,
					Department = departmentFinal.Description,
					JobTitle = employmentDetails.JobDescription,
					EmployeeStatusCode = employmentDetails.EmployeeStatusCode,
					HomePhoneIsPrivate = person.HomePhoneIsPrivate,
					LocationCode = employmentDetails.LocationCode,
					Location = ukgLocation
				});
			}

			return result;
		}

		/// <summary>
		/// Computes the target values for one account and writes them unless in test mode. It then
		/// warns about a missing or deleted manager, syncs the date properties, and logs each
		/// difference between the account as read and the computed values. Because logging compares
		/// against the snapshot taken before the write, the same changes are reported in both
		/// modes. Any exception becomes one error item for this user and does not stop the other
		/// users.
		/// </summary>
		private void SaveUltiProUserData(int itemId, int accountId, UltiProUserData ultiProUserData, OrganizationGeneralSettings organizationSettings,
			ICollection<UltiProSyncResultItem> ultiProSyncResultItems, bool testMode, List<OrganizationLocation> orgLocations)
		{
			try
			{
				// Accounts are looked up by a user principal name equal to the HR manager email.
				// The list can hold both an active and a deleted account, and the next two lines
				// separate them.
				List<OrganizationUser> managersFromUltiPro = _dataProvider.GetExchangeAccountsByUserPrincipalName(ultiProUserData.ManagerEmail);
				var managerFromUltiPro = managersFromUltiPro.Find(u => u.AccountType != ExchangeAccountType.DeletedUser);
				var managerFromUltiProDeleted = managersFromUltiPro.Find(u => u.AccountType == ExchangeAccountType.DeletedUser);
				// This snapshot is read before any write, and it feeds both GetUserNewData and the
				// change logs below.
				var user = _organizationController.GetUserGeneralSettings(itemId, accountId);
				var userNewData = GetUserNewData(ultiProUserData, organizationSettings, user, managerFromUltiPro);
				if (!testMode)
				{
					CallSetUserGeneralSettings(itemId, accountId, user, userNewData);
					SyncUserLocation(itemId, accountId, ultiProUserData, organizationSettings, orgLocations, user);
				}

				// Warnings are raised only when the HR row names a manager. A match that exists
				// only as a deleted account gets its own message, and an active match raises none.
				if (!string.IsNullOrEmpty(ultiProUserData.ManagerEmail))
				{
					if (managerFromUltiPro is null && managerFromUltiProDeleted is null)
					{
						var message = $"{ultiProUserData.EmailAddress}. |User's manager '{ultiProUserData.ManagerEmail}' " +
						              $"does not exist in CYNEDEX Active users list.";
						ultiProSyncResultItems.Add(new UltiProSyncResultItem(itemId, ultiProUserData.EmailAddress, message, null, ultiProUserData));
						_taskManager.WriteWarning(message);
					}
					else if (managerFromUltiPro is null)
					{
						var message = $"{ultiProUserData.EmailAddress}. |User's manager '{ultiProUserData.ManagerEmail}' " +
						              $"is deleted from CYNEDEX Active users list.";
						ultiProSyncResultItems.Add(new UltiProSyncResultItem(itemId, ultiProUserData.EmailAddress, message, null, ultiProUserData));
						_taskManager.WriteWarning(message);
					}
				}

				// The date properties carry their own test-mode check.
				SyncAdditionalProperties(accountId, ultiProUserData, organizationSettings, ultiProSyncResultItems, testMode, itemId);
				AddUserAttributesChangesToLog(ultiProUserData, organizationSettings, ultiProSyncResultItems, managerFromUltiPro, user, userNewData, itemId);
				AddUserLocationChangesToLog(ultiProUserData, organizationSettings, ultiProSyncResultItems, user, itemId, orgLocations);
			}
			catch (Exception ex)
			{
				ultiProSyncResultItems.Add(new UltiProSyncResultItem(itemId, ultiProUserData.EmailAddress, null, ex.Message, ultiProUserData));
				_taskManager.WriteError(ex, ultiProUserData.EmailAddress);
			}
		}

		/// <summary>
		/// Points the account at the organization location whose code equals the HR code. Example:
		/// stored code "X1" and HR code "X2" set the account to the id of the "X2" location, or
		/// pass null when the organization has no "X2" location.
		/// </summary>
		private void SyncUserLocation(int itemId, int accountId, UltiProUserData ultiProUserData, 
			OrganizationGeneralSettings organizationSettings, List<OrganizationLocation> orgLocations, OrganizationUser user)
		{
			if (!organizationSettings.SyncLocationWithUltimate)
			{
				return;
			}

			var userLocation = orgLocations.Find(l => l.Id == user.OrganizationLocationId);
			// True when the account's location is not in the list or its code differs, and both
			// cases trigger the update.
			var compareLocationCode = userLocation is null || !userLocation.LocationCode.EqualsCI(ultiProUserData.LocationCode);
			if (compareLocationCode)
			{
				var newLocation = orgLocations.Find(l => l.LocationCode.EqualsCI(ultiProUserData.LocationCode));
				_organizationController.SetExchangeAccountLocationId(itemId, accountId, newLocation?.Id);
			}
		}

		/// <summary>
		/// Writes the account back as read, except for the synced fields. Alternate email, job
		/// title, department, manager, business phone and mobile phone come from userNewData. The
		/// custom data, which holds status, number and location code, is written by the separate
		/// UpdateUserCustomData call.
		/// </summary>
		private void CallSetUserGeneralSettings(int itemId, int accountId, OrganizationUser user, OrganizationUser userNewData)
		{
			_organizationController.SetUserGeneralSettingsSimple(itemId, accountId,
				user.DisplayName, userNewData.AlternateEmailAddress, string.Empty, // remove manager
				false, user.Disabled, user.Locked, user.ExcludedFromIUReport, user.FirstName, user.Initials,
				user.LastName, user.Address, user.City, user.State, user.Zip, user.Country,
				userNewData.JobTitle, user.Company, userNewData.Department,
				user.Office, userNewData.Manager?.AccountName, userNewData.BusinessPhone,
				user.Fax, user.HomePhone, userNewData.MobilePhone, user.Extension1, user.DirectPhone,
				user.Extension2, user.Pager, user.WebPage, user.Notes, user.ExternalEmail, user.SubscriberNumber,
				user.LevelId, user.IsVIP, user.UserMustChangePassword, user.PasswordNeverExpires);

			_organizationController.UpdateUserCustomData(itemId, accountId, userNewData.Custom1, userNewData.Custom2, userNewData.Custom3,
				userNewData.Custom4, userNewData.Custom5, userNewData.Custom6, userNewData.Custom7, userNewData.Custom8, userNewData.Custom9,
				userNewData.Custom10);
		}

		/// <summary>
		/// Passes the account's country and this controller's default country code along with the
		/// number to PhoneNumberFormatsHelper.
		/// </summary>
		private static string FormatPhoneForStoring(OrganizationUser user, string phoneNumber, string defaultCountryCode)
		{
			return PhoneNumberFormatsHelper.FormatForStoring(phoneNumber, user.Country, defaultCountryCode);
		}

		/// <summary>
		/// Uses the same condition as SyncUserLocation, so the change is reported in test mode too,
		/// where SyncUserLocation is not called. The old code is blank when the account had no
		/// known location.
		/// </summary>
		private void AddUserLocationChangesToLog(UltiProUserData ultiProUserData, OrganizationGeneralSettings organizationSettings,
			ICollection<UltiProSyncResultItem> ultiProSyncResultItems, OrganizationUser user, int itemId, List<OrganizationLocation> orgLocations)
		{
			if (!organizationSettings.SyncLocationWithUltimate)
			{
				return;
			}

			var userLocation = orgLocations.Find(l => l.Id == user.OrganizationLocationId);

			var compareCode = userLocation is null || !userLocation.LocationCode.EqualsCI(ultiProUserData.LocationCode);
			if (compareCode)
			{
				LogSuccessResult(ultiProUserData, ultiProSyncResultItems, $@"{ultiProUserData.EmailAddress}. |Location '{userLocation?.LocationCode}' was changed to " +
				$"'{ultiProUserData.LocationCode}'", itemId);
			}
		}

		/// <summary>
		/// Each check repeats the condition of the matching Get method used by GetUserNewData, so a
		/// line is logged when the computed value differs from the stored one. Phones are compared
		/// against the formatted value, so an HR number that formats to the stored value logs
		/// nothing.
		/// </summary>
		private void AddUserAttributesChangesToLog(UltiProUserData ultiProUserData, OrganizationGeneralSettings organizationSettings,
			ICollection<UltiProSyncResultItem> ultiProSyncResultItems, OrganizationUser managerInUltiPro, OrganizationUser user,
			OrganizationUser userNewData, int itemId)
		{
			if (organizationSettings.SyncAlternateEmailWithUltimate &&
			    !string.IsNullOrEmpty(ultiProUserData.AlternateEmail) &&
			    !user.AlternateEmailAddress.EqualsCI(userNewData.AlternateEmailAddress))
			{
				LogSuccessResult(ultiProUserData, ultiProSyncResultItems, $@"{ultiProUserData.EmailAddress}. |AlternateEmail '{user.AlternateEmailAddress}' was changed to " +
				                                                              $"'{userNewData.AlternateEmailAddress}'", itemId);
			}
			if (organizationSettings.SyncWorkPhoneWithUltimate &&
			    !string.IsNullOrEmpty(ultiProUserData.WorkPhone) &&
			    !user.BusinessPhone.EqualsCI(userNewData.BusinessPhone))
			{
				LogSuccessResult(ultiProUserData, ultiProSyncResultItems, $@"{ultiProUserData.EmailAddress}. |WorkPhone '{user.BusinessPhone}' was changed to " +
				                                                              $"'{userNewData.BusinessPhone}'", itemId);
			}
			if (organizationSettings.SyncMobilePhoneWithUltimate &&
			    !string.IsNullOrEmpty(ultiProUserData.MobilePhone) &&
			    !user.MobilePhone.EqualsCI(userNewData.MobilePhone))
			{
				LogSuccessResult(ultiProUserData, ultiProSyncResultItems, $@"{ultiProUserData.EmailAddress}. |MobilePhone '{user.MobilePhone}' was changed to '{userNewData.MobilePhone}'", itemId);
			}
			if (organizationSettings.SyncDepartmentWithUltimate &&
			    !string.IsNullOrEmpty(ultiProUserData.Department) &&
			    !user.Department.EqualsCI(userNewData.Department))
			{
				LogSuccessResult(ultiProUserData, ultiProSyncResultItems, $@"{ultiProUserData.EmailAddress}. |Department '{user.Department}' was changed to '{userNewData.Department}'", itemId);
			}
			if (organizationSettings.SyncJobTitleWithUltimate &&
			    !string.IsNullOrEmpty(ultiProUserData.JobTitle) &&
			    !user.JobTitle.EqualsCI(userNewData.JobTitle))
			{
				LogSuccessResult(ultiProUserData, ultiProSyncResultItems, $@"{ultiProUserData.EmailAddress}. |JobTitle '{user.JobTitle}' was changed to '{userNewData.JobTitle}'", itemId);
			}
			if (organizationSettings.SyncEmployeeNumber &&
			    !user.GetEmployeeNumber(organizationSettings).EqualsCI(userNewData.GetEmployeeNumber(organizationSettings)))
			{
				LogSuccessResult(ultiProUserData, ultiProSyncResultItems, $@"{ultiProUserData.EmailAddress}. |EmployeeNumber '{user.GetEmployeeNumber(organizationSettings)}' " +
				                                                              $"was changed to '{userNewData.GetEmployeeNumber(organizationSettings)}'", itemId);
			}
			if (organizationSettings.SyncEmployeeStatus &&
			    user.GetEmployeeStatus(organizationSettings) != userNewData.GetEmployeeStatus(organizationSettings))
			{
				LogSuccessResult(ultiProUserData, ultiProSyncResultItems, $@"{ultiProUserData.EmailAddress}. |EmployeeStatus '{user.GetEmployeeStatus(organizationSettings)}' " +
				                                                              $"was changed to '{userNewData.GetEmployeeStatus(organizationSettings)}'", itemId);
			}
			if (organizationSettings.SyncLocationCode &&
			    !user.GetLocationCode(organizationSettings).EqualsCI(userNewData.GetLocationCode(organizationSettings)))
			{
				LogSuccessResult(ultiProUserData, ultiProSyncResultItems, $@"{ultiProUserData.EmailAddress}. |LocationCode '{user.GetLocationCode(organizationSettings)}' " +
				                                                              $"was changed to '{userNewData.GetLocationCode(organizationSettings)}'", itemId);
			}
			// This check compares the HR manager's primary email with the current manager's user
			// principal name. IsManagerChanged compares a different pair of values.
			if (organizationSettings.SyncManagerWithUltimate &&
			    managerInUltiPro != null)
			{
				if (!managerInUltiPro.PrimaryEmailAddress.EqualsCI(user.Manager?.UserPrincipalName))
				{
					LogSuccessResult(ultiProUserData, ultiProSyncResultItems, $@"{ultiProUserData.EmailAddress}. |Manager '{user.Manager?.UserPrincipalName}' was changed to " +
					                                                              $"'{managerInUltiPro.UserPrincipalName}'", itemId);
				}
			}
		}

		/// <summary>
		/// Birth and hire dates are kept as separate user properties, not in general settings, so
		/// they are compared and written here one at a time. A null HR date that differs from a
		/// stored date counts as a change and is written outside test mode.
		/// </summary>
		private void SyncAdditionalProperties(int accountId, UltiProUserData ultiProUserData, OrganizationGeneralSettings organizationSettings,
			ICollection<UltiProSyncResultItem> ultiProSyncResultItems, bool testMode, int itemId)
		{
			if (organizationSettings.SyncBirthDateWithUltimate)
			{
				DateTime? birthDate = _organizationController.GetOrganizationUserDateProperty(accountId, UserProperty.BirthDate);
				// Nullable comparison: null equals only null, and two values must match in both
				// date and time. The log uses the short date format "d", so values that differ
				// only in time show the same date twice.
				if (birthDate != ultiProUserData.BirthDate)
				{
					if (!testMode)
					{
						_organizationController.AddOrUpdateOrganizationUserProperty(accountId, UserProperty.BirthDate,
							ultiProUserData.BirthDate);
					}

					LogSuccessResult(ultiProUserData, ultiProSyncResultItems, $@"{ultiProUserData.EmailAddress}. |BirthDate '{birthDate:d}' was changed to '{ultiProUserData.BirthDate:d}'", itemId);
				}
			}
			if (organizationSettings.SyncHireDateWithUltimate)
			{
				DateTime? hireDate = _organizationController.GetOrganizationUserDateProperty(accountId, UserProperty.HireDate);
				if (hireDate != ultiProUserData.HireDate)
				{
					if (!testMode)
					{
						_organizationController.AddOrUpdateOrganizationUserProperty(accountId, UserProperty.HireDate,
							ultiProUserData.HireDate);
					}

					LogSuccessResult(ultiProUserData, ultiProSyncResultItems, $@"{ultiProUserData.EmailAddress}. |HireDate '{hireDate:d}' was changed to '{ultiProUserData.HireDate:d}'", itemId);
				}
			}
		}

		/// <summary>
		/// Builds a detached OrganizationUser holding the values the account should end up with.
		/// Each synced field takes the HR value only when its setting is on and the value differs,
		/// and otherwise keeps the current value. The ten custom values are copied first, so the
		/// later Set calls change only what they set and the rest match the account.
		/// </summary>
		private OrganizationUser GetUserNewData(UltiProUserData ultiProUserData, OrganizationGeneralSettings organizationSettings, OrganizationUser user, OrganizationUser managerFromUltiPro)
		{
			var userCustomAkData = new OrganizationUser
			{
				AlternateEmailAddress = GetAlternateEmailAddress(ultiProUserData, organizationSettings, user),
				Manager = GetManager(ultiProUserData, organizationSettings, user, managerFromUltiPro),
				BusinessPhone = GetBusinessPhone(ultiProUserData, organizationSettings, user),
				MobilePhone = GetMobilePhone(ultiProUserData, organizationSettings, user),
				Department = GetDepartment(ultiProUserData, organizationSettings, user),
				JobTitle = GetJobTitle(ultiProUserData, organizationSettings, user),

				//use custom ak attributes
				Custom1 = user.Custom1,
				Custom2 = user.Custom2,
				Custom3 = user.Custom3,
				Custom4 = user.Custom4,
				Custom5 = user.Custom5,
				Custom6 = user.Custom6,
				Custom7 = user.Custom7,
				Custom8 = user.Custom8,
				Custom9 = user.Custom9,
				Custom10 = user.Custom10
			};

			var ultiProUserStatusNew = ultiProUserData.EmployeeStatus;
			// With SyncEmployeeStatus on, the result is always the HR status, because both
			// branches give the same value when the two are equal. With it off, the current status
			// is kept.
			var ultiProUserStatusValue =
				organizationSettings.SyncEmployeeStatus && user.GetEmployeeStatus(organizationSettings) != ultiProUserStatusNew
					? ultiProUserStatusNew
					: user.GetEmployeeStatus(organizationSettings);

			userCustomAkData.SetEmployeeStatus(organizationSettings, ultiProUserStatusValue);

			// Same rule for the employee number, compared case-insensitively.
			var employeeNumberValue = ultiProUserData.EmployeeNumber;
			var employeeNumberValueNew = organizationSettings.SyncEmployeeNumber &&
			                             !user.GetEmployeeNumber(organizationSettings).EqualsCI(employeeNumberValue)
				? employeeNumberValue
				: user.GetEmployeeNumber(organizationSettings);

			userCustomAkData.SetEmployeeNumber(organizationSettings, employeeNumberValueNew);

			var locationCodeValue = ultiProUserData.LocationCode;
			var locationCodeValueNew = organizationSettings.SyncLocationCode &&
			                           !user.GetLocationCode(organizationSettings).EqualsCI(locationCodeValue)
				? locationCodeValue
				: user.GetLocationCode(organizationSettings);

			userCustomAkData.SetLocationCode(organizationSettings, locationCodeValueNew);

			return userCustomAkData;
		}

		/// <summary>
		/// An empty HR value never clears the stored one, and a difference only in letter case is
		/// ignored. GetDepartment and GetAlternateEmailAddress follow the same rule.
		/// </summary>
		private static string GetJobTitle(UltiProUserData ultiProUserData, OrganizationGeneralSettings organizationSettings, OrganizationUser user)
		{
			if (organizationSettings.SyncJobTitleWithUltimate && !string.IsNullOrEmpty(ultiProUserData.JobTitle) &&
			    !user.JobTitle.EqualsCI(ultiProUserData.JobTitle))
			{
				return ultiProUserData.JobTitle;
			}
			return user.JobTitle;
		}

		private static string GetDepartment(UltiProUserData ultiProUserData, OrganizationGeneralSettings organizationSettings, OrganizationUser user)
		{
			if (organizationSettings.SyncDepartmentWithUltimate && !string.IsNullOrEmpty(ultiProUserData.Department) &&
			    !user.Department.EqualsCI(ultiProUserData.Department))
			{
				return ultiProUserData.Department;
			}
			return user.Department;
		}

		/// <summary>
		/// Example: sync on, stored number empty and HR number present gives the formatted HR
		/// number. If HomePhoneIsPrivate is set, the stored value is kept whatever the settings
		/// say.
		/// </summary>
		private string GetMobilePhone(UltiProUserData ultiProUserData, OrganizationGeneralSettings organizationSettings, OrganizationUser user)
		{
			string mobilePhone =
				organizationSettings.SyncMobilePhoneWithUltimate && !string.IsNullOrEmpty(ultiProUserData.MobilePhone) &&
				!user.MobilePhone.EqualsCI(ultiProUserData.MobilePhone)
					? FormatPhoneForStoring(user, ultiProUserData.MobilePhone, _defaultCountryCode)
					: user.MobilePhone;

			if (ultiProUserData.HomePhoneIsPrivate)
			{
				mobilePhone = user.MobilePhone;
			}

			return mobilePhone;
		}

		/// <summary>
		/// The raw HR number is compared with the stored one, and only a number that differs is
		/// formatted.
		/// </summary>
		private string GetBusinessPhone(UltiProUserData ultiProUserData, OrganizationGeneralSettings organizationSettings, OrganizationUser user)
		{
			if (organizationSettings.SyncWorkPhoneWithUltimate && !string.IsNullOrEmpty(ultiProUserData.WorkPhone) &&
			    !user.BusinessPhone.EqualsCI(ultiProUserData.WorkPhone))
			{
				return FormatPhoneForStoring(user, ultiProUserData.WorkPhone, _defaultCountryCode);
			}
			return user.BusinessPhone;
		}

		/// <summary>
		/// Returns the HR manager's account only when manager sync is on and IsManagerChanged
		/// holds. Otherwise it returns the current manager.
		/// </summary>
		private static OrganizationUser GetManager(UltiProUserData ultiProUserData, OrganizationGeneralSettings organizationSettings, OrganizationUser user, OrganizationUser managerFromUltiPro)
		{
			return organizationSettings.SyncManagerWithUltimate && IsManagerChanged(ultiProUserData, user, managerFromUltiPro) ? managerFromUltiPro : user.Manager;
		}

		private static string GetAlternateEmailAddress(UltiProUserData ultiProUserData, OrganizationGeneralSettings organizationSettings, OrganizationUser user)
		{
			if (organizationSettings.SyncAlternateEmailWithUltimate && !string.IsNullOrEmpty(ultiProUserData.AlternateEmail) &&
			    !user.AlternateEmailAddress.EqualsCI(ultiProUserData.AlternateEmail))
			{
				return ultiProUserData.AlternateEmail;
			}
			return user.AlternateEmailAddress;
		}

		/// <summary>
		/// True when an active account was found for the HR manager email and the user either has
		/// no manager or has one whose user principal name differs, compared case-insensitively.
		/// </summary>
		private static bool IsManagerChanged(UltiProUserData ultiProUserData, OrganizationUser user, OrganizationUser managerFromUltiPro)
		{
			return managerFromUltiPro != null &&
				   managerFromUltiPro.AccountType != ExchangeAccountType.DeletedUser &&
				   (user.Manager == null ||
				    !user.Manager.UserPrincipalName.EqualsCI(ultiProUserData.ManagerEmail));
		}

		/// <summary>
		/// The identity joins the email, the employee id and the full name in quotes. The message
		/// goes to the task log as a named parameter.
		/// </summary>
		private void LogSuccessResult(UltiProUserData ultiProUserData, ICollection<UltiProSyncResultItem> ultiProSyncResultItems,
			string message, int itemId)
		{
			ultiProSyncResultItems.Add(
				new UltiProSyncResultItem(
					itemId,
					$"{ultiProUserData.EmailAddress}, EmployeeId:{ultiProUserData.EmployeeId}, " +
					$"'{ultiProUserData.FirstName} {ultiProUserData.LastName}'", message, null, ultiProUserData));
			_taskManager.WriteParameter("UltiPro sync", message);
		}

		/// <summary>
		/// Public, and also called from ProcessUkgDeletedUsers for each enabled organization
		/// outside test mode. Reads every stored ticket row and closes those whose account no
		/// longer exists or is marked as a deleted user. All other rows are left for later runs.
		/// </summary>
		public void CloseCompletedUkgDeleteUserTickets()
		{
			using (var db = _dbContextFactory.Create())
			{
				var existsDeleteUserTickets = db.UkgDeleteUserTickets.ToList();

				foreach (var ticket in existsDeleteUserTickets)
				{
					// The lookup uses the organization id stored on the ticket, so tickets from
					// every organization are checked.
					ExchangeAccount account = _exchangeServerController.GetAccount(ticket.OrgItemId, ticket.AccountId);

					if (account is null || account.AccountType == ExchangeAccountType.DeletedUser)
					{
						CloseUkgDeleteUserTicket(account, ticket, db);
					}
				}
			}
		}

		/// <summary>
		/// Each ticket is handled in its own try block, so a failure is logged and the remaining
		/// tickets still run. The row is removed only after the status update returns, so a failed
		/// update keeps the row and it is tried again on the next run.
		/// </summary>
		private void CloseUkgDeleteUserTicket(ExchangeAccount account, UkgDeleteUserTicketsEntity activeTicket, EnterpriseServerContext db)
		{
			// The account may be null here, and then only the ticket id is meaningful in the log
			// text.
			string logTicket = $"'{activeTicket.Id}/{account?.UserPrincipalName}'";
			try
			{
				CloseConnectWiseTicket(activeTicket.Id);
				_taskManager.Write("Ticket was closed for UKG " + logTicket);

				// We have to remove record from DB because data from the record are used for creating tickets only.
				var deleteUserTicket = db.UkgDeleteUserTickets.Find(activeTicket.Id);
				db.UkgDeleteUserTickets.Remove(deleteUserTicket);
				db.SaveChanges();

				_taskManager.Write("Ticket was removed from DB for UKG " + logTicket);
			}
			catch (Exception ex)
			{
				_taskManager.WriteError(ex, "CloseUkgDeleteUserTicket. " + logTicket);
			}
		}

		/// <summary>
		/// When auto-close is off, the method returns without contacting the ticket service. The
		/// caller still removes the stored row afterwards.
		/// </summary>
		private void CloseConnectWiseTicket(int ticketId)
		{
			var settings = _connectWisePolicy.GetSettings();
			var isAutoCloseEnabled = settings.TicketUkgTerminatedUserAutoCloseEnabled;
			if (!isAutoCloseEnabled)
			{
				return;
			}

			// The async update runs on the thread pool and is waited on synchronously. A failure
			// arrives as an AggregateException, which the caller's catch logs.
			Task.Run(async () =>
				await _connectWiseController.UpdateTicketStatus(ticketId, settings.TicketUkgTerminatedUserAutoCloseStatusName)).Wait();
		}

		/// <summary>
		/// Returns the id of the account's stored ticket, or creates and stores a new one. It
		/// returns 0 when the board or type setting is empty and no ticket is stored, and also when
		/// the owner has no company id. Board and type are checked before the stored ticket is
		/// considered, so an existing id is still returned when those settings are empty.
		/// </summary>
		public int CreateUkgDeleteUserTicket(ExchangeAccount account, string ticketCommentTemplate, bool skipAfterHours)
		{
			using (var db = _dbContextFactory.Create())
			{
				//UKG Ticket already exist
				var ticket =
					db.UkgDeleteUserTickets.FirstOrDefault(t => t.AccountId.Equals(account.AccountId));

				// The terminated-user ticket settings are used for leave-of-absence tickets as
				// well.
				var settings = _connectWisePolicy.GetSettings();

				var boardName = settings.TicketUkgTerminatedUserBoardName;
				var typeName = settings.TicketUkgTerminatedUserTypeName;

				if (string.IsNullOrEmpty(boardName) || string.IsNullOrEmpty(typeName))
				{
					return ticket?.Id ?? 0;
				}

				if (ticket != null)
				{
					// Ticket exists, there is nothing to do
					return ticket.Id;
				}

				//get CW company id and definitions
				var organization = _organizationController.GetOrganization(account.ItemId);
				// The organization's owning user holds the company id that the ticket is filed
				// under.
				var owner = _userController.GetUser(organization.UserId);
				var settingsOrg = _organizationController.GetOrganizationGeneralSettings(account.ItemId);

				if (string.IsNullOrWhiteSpace(owner.ConnectWiseCompanyId))
				{
					_taskManager.WriteWarning("Organization " + organization.Name + " has no ConnectWise Company Id");
					return 0;
				}

				// Summary fills {0} in the template with the user principal name. The contact
				// email comes from the organization's AssignUkgTicketToHrManager setting.
				ConnectWiseApiCreateTicketModel cwticket = new ConnectWiseApiCreateTicketModel()
				{
					Summary = string.Format(ticketCommentTemplate, account.UserPrincipalName),
					InitialDescription = GetUkgDeleteUserTicketDescription(account, db),
					CompanyIdentifier = owner.ConnectWiseCompanyId,
					BoardName = boardName,
					TypeName = typeName,
					SubTypeName = settings.TicketUkgTerminatedUserSubTypeName,
					BudgetHours = settings.TicketUkgTerminatedUserBudgetHours,
					ContactEmailAddress = settingsOrg.AssignUkgTicketToHrManager
				};

				// If CreateTicket throws, nothing is stored, and ProcessUkgDeletedUsers reports
				// the error for this user.
				var ticketId = _connectWiseController.CreateTicket(cwticket);

				// The stored row is keyed by the external ticket id. Later runs find it by account
				// id, and CloseCompletedUkgDeleteUserTickets uses the key to close and remove it.
				var ukgTicket = new UkgDeleteUserTicketsEntity()
				{
					AccountId = account.AccountId,
					Id = ticketId,
					OrgItemId = account.ItemId,
					CreatedTime = _clock.GetCurrentInstant().ToDateTimeOffset()
				};

				db.UkgDeleteUserTickets.Add(ukgTicket);
				db.SaveChanges();

				// Runs after the row is saved, so a failed import leaves the ticket recorded, and
				// the next run returns its id instead of creating another.
				_azureIndexTicketImporter.ImportTicket(ticketId, skipAfterHours, _taskManager.TopTask).GetAwaiter().GetResult();
				return ticketId;
			}
		}

		/// <summary>
		/// Builds a multi-line description of "Key:value;" entries from the account's general
		/// settings, its archive records and its license names.
		/// </summary>
		private string GetUkgDeleteUserTicketDescription(ExchangeAccount account, EnterpriseServerContext db)
		{
			OrganizationUser userInfo = _organizationController.GetUserGeneralSettings(account.ItemId, account.AccountId);

			StringBuilder sb = new StringBuilder();

			sb.AppendLine($"User:{account.UserPrincipalName};");
			sb.AppendLine($"Name:{account.DisplayName};");
			sb.AppendLine($"MobilePhone:{userInfo.MobilePhone};");
			sb.AppendLine($"Department:{userInfo.Department};");
			sb.AppendLine($"JobTitle:{userInfo.JobTitle};");
			sb.AppendLine($"Location:{userInfo.OrganizationLocationName};");
			sb.AppendLine($"Manager:{userInfo.Manager?.DisplayName};");

			// Sorted with the newest archive record first, so FirstOrDefault below gives the
			// latest size.
			var exchangeAccountsArchives = db.ExchangeAccountsArchives
				.Where(a => a.AccountId == account.AccountId).OrderByDescending(a => a.Date).ToList();
			sb.AppendLine($"Archive: {(exchangeAccountsArchives.Any() ? "Yes" : "No")};");

			var lastArchive = exchangeAccountsArchives.FirstOrDefault();
			if (lastArchive != null)
			{
				// Size is divided by 1024 twice and shown without decimals. For example, 5,242,880
				// gives "5MB".
				sb.AppendLine($"Archive Mailbox Size: {lastArchive?.Size / 1024 / 1024:N0}MB;");
			}
			else
			{
				sb.AppendLine("Archive Mailbox Size: 0MB;");
			}

			// Only license names are listed, joined with commas, so no licenses gives an empty
			// entry.
			var exchangeAccountLicenses = _microsoftOnlineServicesController.GetUserO365Licenses(account.ItemId, account.AccountId, true);
			sb.AppendLine($"Microsoft Licenses: {string.Join(", ", exchangeAccountLicenses.Select(l => l.Name))};");

			return sb.ToString();
		}
	}
}
