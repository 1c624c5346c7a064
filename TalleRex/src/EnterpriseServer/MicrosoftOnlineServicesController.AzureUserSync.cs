/*
 * Manages an organization's link to its Microsoft online tenant: it clears that link locally,
 * decides whether a domain may be used with the tenant, and moves user data between the local
 * directory and Azure AD. The public task methods all follow one pattern: StartResultTask before
 * the try block, the work inside it, and CompleteResultTask in finally. The result object is
 * passed to CompleteResultTask only when IsSuccess is false. The private helpers build the change
 * lists for a two-way attribute sync from an Azure AD delta query and local change times. Other
 * helpers write attributes in either direction or store the delta link and sync time in the
 * database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.ResultObjects;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Security.AzureActiveDirectory;
using TalleRex.CoreEnterpriseServer.Base;
using TalleRex.CoreEnterpriseServer.Base.Azure;
using TalleRex.CoreEnterpriseServer.Code.Common;
using TalleRex.CoreEnterpriseServer.Code.HostedSolution.Models;
using TalleRex.CoreEsToServerProxy.Proxy;
using TalleRex.EnterpriseServer.Code;
using TalleRex.EnterpriseServer.Code.Data.Common;
using TalleRex.EnterpriseServer.HostedSolution;
using TalleRex.Extensions;
using TalleRex.CoreEnterpriseServer.Base.Common;

namespace TalleRex.EnterpriseServer
{
	public partial class MicrosoftOnlineServicesController : BaseDbContextController, IMicrosoftOnlineServicesController
	{
		public ResultObject CleanUpO365LocalOnly(int itemId)
		{
			// The task is started before the try block, so the finally block completes it on every
			// path, including the early return and the rethrow.
			ResultObject resultObject = _taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "CLEAN_UP_LOCAL_ONLY");
			try
			{
				// When the organization is missing, IsSuccess is set to false, so finally
				// completes the task with this result and its error.
				if (_organizationController.Value.GetOrganization(itemId) == null)
				{
					resultObject.IsSuccess = false;
					resultObject.AddError("", new NullReferenceException("Organization not found"));
					return resultObject;
				}
				// The settings are read before they are blanked further down, because the tenant
				// admin lookup needs the stored Username. Reading them after the update would give
				// a null Username.
				OrganizationO365Settings o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

				// Clears the tenant link for each O365 user: both flags go to false, the Azure
				// object id to null, and all roles and licenses are removed.
				foreach (OrganizationUser organizationUser in _organizationController.Value.GetOrganizationO365Users(itemId))
				{
					_dataProvider.Value.UpdateMosExchangeAccountSettings(itemId, organizationUser.AccountId, false);
					_dataProvider.Value.UpdateMosExchangeAccountPasswordSyncedStatus(itemId, organizationUser.AccountId, false);
					_dataProvider.Value.UpdateExchangeAccountAzureObjectId(organizationUser.AccountId, null);
					_dataProvider.Value.DeleteO365UserRoles(organizationUser.AccountId);
					_dataProvider.Value.RemoveAllO365UserLicenses(organizationUser.AccountId);
				}

				// Finds the tenant admin account by the stored Username and, if it exists, deletes
				// it through DeleteUser.
				OrganizationUser organizationTenantAdmin = _organizationController.Value.GetAccountByUserPrincipalName(o365Settings.Username);
				if (organizationTenantAdmin != null)
				{
					_organizationController.Value.DeleteUser(itemId, organizationTenantAdmin.AccountId, true, false);
				}

				// Marks every O365 domain as Unknown and unverified. After this, IsO365Domain
				// returns -3110 for each of them.
				foreach(OrganizationDomainName d in _organizationController.Value.GetOrganizationO365Domains(itemId))
				{
					_dataProvider.Value.UpdateDomainMosSettings(itemId, d.DomainId, MosDomainTypes.Unknown, false);
				}

				// Writes empty settings with no user, client, secret, tenant or Azure settings.
				// Later calls that check TenantId then skip this organization.
				OrganizationO365Settings new_o365Settings = new OrganizationO365Settings()
				{
					Username = null,
					ClientId = default(Guid?),
					ClientSecret = null,
					TenantId = default(Guid?),
					OrganizationAzureSettings = null
				};
				_organizationController.Value.UpdateOrganizationO365Settings(itemId, new_o365Settings);

				_microsoftCloudAgreementController.Value.ClearAcceptance(itemId);

				return resultObject;
			}
			catch (Exception exception)
			{
				// The error is recorded on the result and then rethrown. The finally block still
				// completes the task with the failed result.
				resultObject.AddError("MICROSOFT_ONLINE_SERVICES_CLEAN_UP", exception);
				throw _taskManager.Value.WriteError(exception);
			}
			finally
			{
				if (!resultObject.IsSuccess)
				{
					_taskManager.Value.CompleteResultTask(resultObject);
				}
				else
				{
					_taskManager.Value.CompleteResultTask();
				}
			}
		}

		/// <summary>
		/// Returns 0 when the domain may be used with the tenant, -3110 when it is not found or its
		/// type is Unknown, and -3111 when it is neither an onmicrosoft domain nor verified in the
		/// tenant.
		/// </summary>
		public int IsO365Domain(int itemId, int domainId)
		{
			_taskManager.Value.Write($"ItemId: {itemId}, DomainId: {domainId}");
			OrganizationDomainName organizationDomain = _organizationController.Value.GetOrganizationDomain(itemId, domainId);
			if (organizationDomain == null)
			{
				_taskManager.Value.WriteWarning("Domain not found");
				return -3110;
			}
			// Unknown is the type that CleanUpO365LocalOnly assigns, so cleaned-up domains are
			// refused with the not-found code.
			if (organizationDomain.MosDomainType == MosDomainTypes.Unknown)
			{
				return -3110;
			}
			// An onmicrosoft domain passes without MosIsVerified. A custom domain needs it: an
			// unverified contoso.com gives -3111, a verified one gives 0.
			if (!IsOnMicrosoftDomain(organizationDomain.DomainName) &&
				!organizationDomain.MosIsVerified)
			{
				return -3111;
			}

			return 0;
		}

		public int IsAccountUseO365Domain(int itemId, string userPrincipalName)
		{
			string domainName = userPrincipalName.Split('@').LastOrDefault()?.ToLowerInvariant();
			OrganizationDomainName organizationDomain = _organizationController.Value.GetOrganizationDomains(itemId, true).FirstOrDefault(x => x.DomainName.ToLowerInvariant() == domainName);
			// When no organization domain matches, 0 is returned, so an unknown domain is reported
			// the same way as an allowed one.
			if (organizationDomain == null)
				return 0;

			return IsO365Domain(itemId, organizationDomain.DomainId);
		}

		public ResultObject SynchronizeAzureUsersRoles(int itemId)
		{
			ResultObject result = _taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "SYNCHRONIZE_AZURE_USERS_ROLES");
			try
			{
				Organization org = _organizationController.Value.GetOrganization(itemId);
				if (org == null)
				{
					result.IsSuccess = false;
					result.AddError("", new NullReferenceException("Organization not found"));
					return result;
				}
				OrganizationO365Settings settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

				// Nothing is synced unless the package has a non-zero service id, settings exist
				// and TenantId is set. In those cases the result stays successful.
				if (GetMosServiceId(org.PackageId) != 0 &&
					settings != null)
				{
					if (settings.TenantId != null)
					{
						// Accounts flagged O365WrongAccount are left out. Role sync runs only when
						// at least one account is left, and gets the account ids as an array.
						List<OrganizationUser> accounts = _organizationController.Value.GetOrganizationO365Users(itemId).Where(u => !u.O365WrongAccount).ToList();
						if (accounts.Any())
						{
							var arr = new List<int>();
							foreach (OrganizationUser user in accounts)
							{
								arr.Add(user.AccountId);
							}
							SyncUsersO365Roles(itemId, arr.ToArray());
						}
					}
				}
			}
			catch (Exception exception)
			{
				// Unlike CleanUpO365LocalOnly, the exception is only recorded and logged, not
				// rethrown. The caller gets the failed result returned below.
				result.AddError("MICROSOFT_ONLINE_SERVICES_SYNCHRONIZE_AZURE_USERS_ROLES", exception);
				_taskManager.Value.WriteError(exception);
			}
			finally
			{
				if (!result.IsSuccess)
				{
					_taskManager.Value.CompleteResultTask(result);
				}
				else
				{
					_taskManager.Value.CompleteResultTask();
				}
			}
			return result;
		}

		public ResultObject SynchronizeAzureUsersAttributes(int itemId, bool aadUsersPriority = true)
		{
			// aadUsersPriority decides which side wins for a user changed both locally and in
			// Azure AD since the last sync, as handled in PrepareUsersListsForSyncing.
			return _taskManager.Value.RunActionInsideTask("MICROSOFT_ONLINE_SERVICES", "SYNCHRONIZE_AZURE_USERS_ATTRIBUTES", result => SynchronizeUsersAttributes(itemId, result, aadUsersPriority));
		}

		/// <summary>
		/// When tenant receive new user, we must wait a little time for the updating.
		/// </summary>
		private string WaitingForAadUpdate(MicrosoftOnlineServices mos, OrganizationO365Settings settings, string deltaLink, ResultObject result, Organization org)
		{
			// Makes up to 10 attempts, with the 5000 pause matching the logged 5 seconds. Each
			// query uses the newest delta link, so the link advances even when a page is empty.
			// The loop stops once a response carries any users, and the last link received is
			// returned.
			Utils.RepeatingRunAttempts(10, 5000, () =>
			{
				UsersResponse response = mos.GetAADUsers(settings.TenantId.Value, deltaLink);
				deltaLink = response.DeltaLink;
				if (response.Users.Any())
				{
					return true;
				}
				_taskManager.Value.Write($"Waiting 5sec for AAD update '{org.Name}'");
				return false;
			});
			return deltaLink;
		}

		private void SaveSyncResult(int itemId, AzureUsersSyncResult usersSyncResult, string deltaLink, EnterpriseServerContext db, DateTime currentSyncTime)
		{
			// For an existing record, only its fields are changed here. The final SaveChanges is
			// what writes them.
			if (usersSyncResult != null)
			{
				usersSyncResult.DeltaUrl = deltaLink;
				usersSyncResult.TimeOfLastSync = currentSyncTime;
			}
			else
			{
				// For a new record, an Add that fails on save is retried as an Update of the same
				// object.
				usersSyncResult = new AzureUsersSyncResult { OrganizationItemId = itemId, DeltaUrl = deltaLink, TimeOfLastSync = currentSyncTime };
				try
				{
					db.AzureUsersSyncResults.Add(usersSyncResult);
					db.SaveChanges();
				}
				catch (Exception)
				{
					db.AzureUsersSyncResults.Update(usersSyncResult);
					db.SaveChanges();
				}
			}
			db.SaveChanges();
		}

		private void PrepareUsersListsForSyncing(
			int itemId, 
			bool aadUsersPriority, 
			AzureUsersSyncResult usersSyncResult, 
			MicrosoftOnlineServices mos, 
			OrganizationO365Settings settings, 
			out IEnumerable<User> aadUsersForSync,
			out List<OrganizationUserWhenChanged> adUsersForSync, 
			out string deltaLink)
		{
			// Without a stored record, the delta link is null and the cut-off is
			// DateTime.MinValue. Every local user with a WhenChanged value is then treated as
			// changed.
			string prevDeltaLink = usersSyncResult != null ? usersSyncResult.DeltaUrl : null;
			DateTime timeOfLastSync = (usersSyncResult != null && usersSyncResult.TimeOfLastSync != null) ? (DateTime)usersSyncResult.TimeOfLastSync : DateTime.MinValue;

			UsersResponse response = mos.GetAADUsers(settings.TenantId.Value, prevDeltaLink);
			deltaLink = response.DeltaLink;
			// Entries that the delta reports as removed are dropped before the comparison.
			var newAadUsers = response.Users.Where(user => !user.Removed).ToList();
			// Local users with a null WhenChanged are never picked. A change exactly at the last
			// sync time is included because the comparison is >=.
			var newAdUsers = _organizationController.Value.GetOrganizationUsersWhenChanged(itemId).Where(user => user.WhenChanged != null && user.WhenChanged.Value >= timeOfLastSync).ToList();

			// Users changed on only one side go to that side's list. UPNs are compared without
			// regard to case.
			aadUsersForSync = newAadUsers.Where(aadUser => newAdUsers.All(adUser => !aadUser.UserPrincipalName.EqualsCI(adUser.UserPrincipalName)));
			adUsersForSync = newAdUsers.Where(adUser => newAadUsers.All(aadUser => !aadUser.UserPrincipalName.EqualsCI(adUser.UserPrincipalName))).ToList();

			var concurrentUpns = newAadUsers.Where(aadUser => newAdUsers.Any(adUser => aadUser.UserPrincipalName.EqualsCI(adUser.UserPrincipalName)))
				.Select(user => user.UserPrincipalName.ToLower()).ToList();
			// Example: Azure AD changed a@x and b@x, and local changed B@x and c@x. With priority,
			// Azure AD gets {a, b} and local gets {c}. Without priority, Azure AD gets {a} and
			// local gets {c, B}.
			if (aadUsersPriority)
			{
				aadUsersForSync = aadUsersForSync.Union(newAadUsers.Where(user => concurrentUpns.Contains(user.UserPrincipalName.ToLower()))).ToList();
			}
			else
			{
				adUsersForSync = adUsersForSync.Union(newAdUsers.Where(user => concurrentUpns.Contains(user.UserPrincipalName.ToLower()))).ToList();
			}
		}

		/// <summary>
		/// Updating the AzureAD attributes of a particular user
		/// </summary>
		private IEnumerable<string> UpdateAadUserAttributes(OrganizationUser adUser, MicrosoftOnlineServices mos, OrganizationO365Settings settings, IEnumerable<OrganizationUser> aadUsers)
		{
			// The user is pushed only if a user with the same UPN appears in aadUsers. Otherwise
			// an empty list means nothing was sent.
			OrganizationUser groupUser = aadUsers.FirstOrDefault(u => u.UserPrincipalName.EqualsCI(adUser.UserPrincipalName));
			if (groupUser == null)
				return new string[0];

			_taskManager.Value.Write($"AD -> AAD syncing attempt for '{adUser.UserPrincipalName}'");
			// Only these fields are copied to a new object, so other properties of adUser are not
			// sent.
			var input = new OrganizationUser
			{
				UserPrincipalName = adUser.UserPrincipalName,
				DisplayName = adUser.DisplayName,
				FirstName = adUser.FirstName,
				LastName = adUser.LastName,
				Address = adUser.Address,
				City = adUser.City,
				State = adUser.State,
				Zip = adUser.Zip,
				Country = adUser.Country,
				JobTitle = adUser.JobTitle,
				Department = adUser.Department,
				Office = adUser.Office,
				BusinessPhone = adUser.BusinessPhone,
				Fax = adUser.Fax,
				MobilePhone = adUser.MobilePhone
			};

			// The manager is passed by UPN and is null when adUser has no manager.
			mos.SyncUserAttributesFromOrgUser(input, adUser.UserPrincipalName, null, adUser.Manager?.UserPrincipalName, null, settings, false);

			// The change messages compare the local values with the Azure-side copy held in
			// groupUser, which is not refreshed after the push.
			List<string> res = GetAttributesChangeMessages(adUser, groupUser);

			// Enabled state is sent separately and only when it differs. It is the inverse of
			// Disabled.
			if (groupUser.Disabled != adUser.Disabled)
			{
				mos.SetO365UserEnabling(settings, groupUser.UserPrincipalName, groupUser.AzureObjectId, !adUser.Disabled);
				res.Add($"AAD user '{adUser.UserPrincipalName}' set Enabled = {!adUser.Disabled}");
			}
			return res;
		}

		public void SetO365UserEnabling(int itemId, int accountId, bool enabled)
		{
			ExchangeAccount account = _exchangeServerController.Value.GetAccount(itemId, accountId, true);
			// Accounts that are not O365 accounts are ignored without any message.
			if (account.IsO365Account)
			{
				_microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings settings, itemId).SetO365UserEnabling(settings, account.UserPrincipalName, account.AzureObjectId, enabled);
			}
		}

		/// <summary>
		/// Updating the AD attributes of a particular user
		/// </summary>
		private ResultObject UpdateAdUserAttributes(int itemId, User aadUser, ExchangeAccount adUser)
		{
			// The Azure AD manager's UPN is looked up as an account name. If there is no match, a
			// null manager name is passed on.
			string managerAccountName = _exchangeServerController.Value.GetAccountByAccountName(aadUser.ManagerUpn)?.AccountName;
			// Only the first business phone is kept. The outcome comes back through the out
			// parameter rather than an exception.
			_organizationController.Value.SetUserAzureSettings(itemId, adUser.AccountId, aadUser.DisplayName, aadUser.GivenName, aadUser.Surname, aadUser.StreetAddress, aadUser.City, aadUser.State, aadUser.PostalCode, 
				aadUser.Country, aadUser.JobTitle, aadUser.Department, aadUser.OfficeLocation, managerAccountName, aadUser.BusinessPhones?.FirstOrDefault(), aadUser.FaxNumber, aadUser.MobilePhone, out ResultObject result);
			return result;
		}

		public ResultObject SynchronizeAadUsersAdditionalAttributes(int itemId, int accountId = 0)
		{
			ResultObject result = _taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "SYNCHRONIZE_AAD_USERS_ADDITIONAL_ATTRIBUTES");
			try
			{
				Organization org = _organizationController.Value.GetOrganization(itemId);
				if (org == null)
				{
					result.IsSuccess = false;
					result.AddError("", new NullReferenceException("Organization not found"));
					return result;
				}
				OrganizationO365Settings settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

				int serviceId = GetMosServiceId(org.PackageId);
				// A missing service or tenant id returns the still-successful result without doing
				// anything.
				if (serviceId == 0 || settings?.TenantId == null)
					return result;

				MicrosoftOnlineServices mos = GetMicrosoftOnlineServices(serviceId);
				// An accountId of 0 selects every O365 user that is not flagged wrong. Any other
				// value narrows the list to that one account.
				List <OrganizationUser> users = _organizationController.Value.GetOrganizationO365Users(itemId)
					.Where(u => !u.O365WrongAccount)
					.Where(u => accountId == 0 || u.AccountId == accountId)
					.ToList();
				if (!users.Any())
					return result;

				using (EnterpriseServerContext db = CreateDbContext())
				{
					foreach (OrganizationUser user in users)
					{
						// Each user's OBTAINED_DATE row is sent to Azure AD as "birthday" and
						// their EMPLOYEE_HIRE_DATE row as "hireDate". A user without a row is
						// skipped for that value.
						OrganizationUserProperty dateNativeDB = db.OrganizationUserProperties.FirstOrDefault(p => p.AccountId == user.AccountId && p.Property == OrganizationUserProperty.OBTAINED_DATE);
						dateNativeDB?.SetSystemController(_systemController);
						if (dateNativeDB != null)
						{
							// A row with no DateValue makes .Value throw. The catch below then
							// records the error, and the users after it are not processed.
							mos.SetAADUserDateProperty(settings, user.UserPrincipalName, "birthday", dateNativeDB.DateValue.Value);
							result.InfoMessages.Add($"DB -> AAD BirthDate = '{dateNativeDB.DateValue.Value:d}'");
						}
						OrganizationUserProperty hireDateNativeDB = db.OrganizationUserProperties.FirstOrDefault(p => p.AccountId == user.AccountId && p.Property == OrganizationUserProperty.EMPLOYEE_HIRE_DATE);
						hireDateNativeDB?.SetSystemController(_systemController);
						if (hireDateNativeDB != null)
						{
							mos.SetAADUserDateProperty(settings, user.UserPrincipalName, "hireDate", hireDateNativeDB.DateValue.Value);
							result.InfoMessages.Add($"DB -> AAD HireDate = '{hireDateNativeDB.DateValue.Value:d}'");
						}
					}
				}
				return result;
			}
			catch (Exception exception)
			{
				// The error is recorded and logged but not rethrown, so the failed result is
				// returned below after finally completes the task.
				result.AddError("MICROSOFT_ONLINE_SERVICES_SYNCHRONIZE_AAD_USERS_ADDITIONAL_ATTRIBUTES", exception);
				_taskManager.Value.WriteError(exception);
			}
			finally
			{
				if (!result.IsSuccess)
				{
					_taskManager.Value.CompleteResultTask(result);
				}
				else
				{
					_taskManager.Value.CompleteResultTask();
				}
			}
			return result;
		}
	}
}
