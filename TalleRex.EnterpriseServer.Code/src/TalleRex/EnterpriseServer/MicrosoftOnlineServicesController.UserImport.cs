/*
 * Lists Microsoft 365 tenant users who are not yet linked to the organization, imports chosen ones
 * as local accounts, queues bulk imports as scheduled tasks, and reports MFA data and unused
 * reseller tenants. The import path starts in GetO365UsersForImport or GetO365OrgUsersForImport,
 * whose results either go straight to ImportO365Users or are queued through RunImportAADUsersTask.
 * ImportO365Users checks every account's domain before it creates any user, then creates, links,
 * updates and license-syncs each account in turn. Each tenant call reaches the provider through
 * GetMosServiceId on the organization's package.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Providers;
using TalleRex.Providers.Common;
using TalleRex.Providers.HostingServices;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.ResultObjects;
using TalleRex.Providers.MicrosoftOnline;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.Exchange;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Azure;
using System.Security.Cryptography;
using System.Web.Security;
using Newtonsoft.Json;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Scheduling.Helper;

namespace TalleRex.EnterpriseServer
{
	public partial class MicrosoftOnlineServicesController
	{
		public static List<ExchangeAccount> GetO365UsersForImport(int itemId)
		{
			var org = OrganizationController.GetOrganization(itemId);

			if (org == null)
			{
				throw new NullReferenceException("Organization not found");
			}

			var syncedUsers = OrganizationController.GetOrganizationO365Users(itemId);

			var settings = OrganizationController.GetOrganizationO365Settings(itemId);

			//get users
			var users = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId), 0).GetAllO365Users(settings).ToList();

			users = users.Where(x => syncedUsers.All(z => z.AzureObjectId != x.AzureObjectId && z.UserPrincipalName.ToLower() != x.UserPrincipalName.ToLower())).ToList();

			// Drops every principal name that has the "#EXT#" guest marker in it, in any case.
			users = users.Where(x => !x.UserPrincipalName.ToUpper().Contains("#EXT#")).ToList();

			var organizationDomains = OrganizationController.GetOrganizationDomains(itemId, true);
			foreach (var account in users)
			{
				try
				{
					// A lookup failure for one account leaves its AlternateEmailAddress as it was;
					// the empty catch below lets the loop go on to the next account.
					var externalEmails = ExchangeOnlineController.GetMailboxEmailAddress(itemId, account.AzureObjectId)
						.Where(address =>
						{
							// The part after the first '@' is compared with the organization's
							// verified domains, ignoring case, and only addresses on other domains
							// are kept. An address with no '@' throws here and is handled by the
							// catch.
							var domain = address.EmailAddress.Split('@')[1];
							return organizationDomains.All(d => !d.DomainName.Equals(domain, StringComparison.InvariantCultureIgnoreCase));
						}).ToList();
					if (externalEmails.Any())
					{
						account.AlternateEmailAddress = "External emails: " + externalEmails.Aggregate("", (s, address) => s + address.EmailAddress.ToLowerInvariant().Replace("smtp:", "") + "; ").Trim().TrimEnd(';');
					}
				}
				catch (Exception ex)
				{
				}
			}
			return users;
		}

		public static List<string> GetO365Users(int itemId, string tenantId)
		{
			var org = OrganizationController.GetOrganization(itemId);

			if (org == null)
			{
				throw new NullReferenceException("Organization not found");
			}

			//get users
			var upns = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId), 0).GetAllTenantUsers(tenantId);

			return upns.ToList();
		}

		public static UserStrongAuthentication[] GetAADUsersStrongAuthenticationData(int itemId)
		{
			// Starts as an empty array, so callers get no entries, not null, when no online
			// service is found for the item.
			var users = new UserStrongAuthentication[0];
			TaskManager.RunActionInsideTask("MICROSOFT_ONLINE_SERVICES", "GetAADUsersStrongAuthenticationData", () =>
			{
				OrganizationO365Settings o365Settings;
				var mos = MicrosoftOnlineServiceUtils.GetMicrosoftOnlineService(out o365Settings, itemId);
				if (mos != null)
				{
					users = mos.GetAADUsersStrongAuthenticationData(o365Settings);
				}
			});
			return users;
		}

		public static Dictionary<Organization, UserStrongAuthentication[]> GetAADUsersStrongAuthenticationData()
		{
			var notCompliantUsers = new Dictionary<Organization, UserStrongAuthentication[]>();

			var packages = PackageController.GetMyPackages(SecurityContext.User.EffectiveUserId);
			foreach (var package in packages)
			{
				// Across every package of the effective user, only organizations whose general
				// settings require MFA for all users get an entry. Each entry comes from the
				// per-item overload, so each runs as its own task.
				MicrosoftOnlineServiceUtils.ProcessActionForAllO365Organizations(package.PackageId, (organization, packageId, o365Settings, mos) =>
				{
					var globalSettings = OrganizationController.GetOrganizationGeneralSettings(organization.Id);
					if (globalSettings != null && globalSettings.RequireAllUsersEnableMFA)
					{
						notCompliantUsers[organization] = GetAADUsersStrongAuthenticationData(organization.Id);
					}
				});
			}
			return notCompliantUsers;
		}

		public static List<OrganizationUser> GetO365OrgUsersForImport(int itemId, bool withLog = true)
		{
			var org = OrganizationController.GetOrganization(itemId, withLog);

			if (org == null)
			{
				throw new NullReferenceException("Organization not found");
			}

			var syncedUsers = OrganizationController.GetOrganizationO365Users(itemId);

			var settings = OrganizationController.GetOrganizationO365Settings(itemId);

			//get users
			var users = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId),0).GetAllO365OrgUsers(settings).ToList();
			// Unlike GetO365UsersForImport, this matches linked users by principal name only,
			// ignoring case.
			users = users.Where(x => syncedUsers.All(z => z.UserPrincipalName.ToLower() != x.UserPrincipalName.ToLower())).ToList();

			return users;
		}

		public static bool IsOnMicrosoftDomain(string domain)
		{
			// For example, "contoso.onmicrosoft.com" returns true and "contoso.com" returns false.
			return domain.ToLower().EndsWith("onmicrosoft.com", StringComparison.InvariantCultureIgnoreCase);
		}

		public static IntResult ImportO365Users(int itemId, List<ExchangeAccount> accounts, int locationId, int serviceLevelId, UserInfo selectedUser)
		{
			var result = TaskManager.StartResultTask<IntResult>("MICROSOFT_ONLINE_SERVICES", "IMPORT_O365_USERS");

			try
			{
				Organization org = OrganizationController.GetOrganization(itemId);

				if (org == null)
				{
					result.IsSuccess = false;
					result.AddError("", new NullReferenceException("Organization not found"));
					return result;
				}

				// Quota is checked for the whole batch before any account is created. A refusal
				// returns -3109 with nothing changed.
				if (!CheckO365UserQuota(itemId, accounts.Count, false))
				{
					result.IsSuccess = false;
					result.Value = -3109;
					return result;
				}

				// This first pass only validates. The first account on a domain that is neither
				// onmicrosoft nor an organization domain stops the whole import with -3115. A
				// negative IsO365Domain code for a known domain also stops it, so no user exists
				// yet when either check fails.
				var domains = OrganizationController.GetOrganizationDomains(itemId, false);
				foreach (var account in accounts)
				{
					//get domain name
					string domainName = account.UserPrincipalName.Split('@').LastOrDefault();
					var domain = domains.FirstOrDefault(x => x.DomainName.Equals(domainName, StringComparison.InvariantCultureIgnoreCase));
					if (!IsOnMicrosoftDomain(domainName) && domain == null)
					{
						result.Value = -3115;
						return result;
					}
					if (domain != null)
					{
						int res = IsO365Domain(itemId, domain.DomainId);
						if (res < 0)
						{
							result.Value = res;
							return result;
						}
					}

				}

				// Loaded without logging. These are tenant users not yet linked, and they supply
				// the profile and disabled state for each new account.
				var syncUsers = GetO365OrgUsersForImport(itemId, false);

				var orgSettings = OrganizationController.GetOrganizationO365Settings(itemId);

				var mos = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId), 0);

				foreach (ExchangeAccount account in accounts)
				{
					string display = account.UserPrincipalName.Split('@').FirstOrDefault();
					string domain = account.UserPrincipalName.Split('@').LastOrDefault();

					string upn = "";

					var syncUser = syncUsers.FirstOrDefault(a => string.Equals(a.UserPrincipalName, account.UserPrincipalName, StringComparison.InvariantCultureIgnoreCase));

					// The random password is 10 characters with at least 5 non-alphanumeric ones.
					// The account is enabled unless a matching tenant user is disabled. A positive
					// value is the new account id.
					result.Value = OrganizationController.CreateUser(
						itemId, account.DisplayName, display, domain, Membership.GeneratePassword(10, 5),
						display, syncUser == null || !syncUser.Disabled, false, null, ref upn
					);

					//update primary email address
					if (result.Value > 0 && PackageController.GetPackageServiceId(org.PackageId, "Exchange") == 0)
					{
						DataProvider.UpdateExchangeAccountPrimaryEmailAddress(result.Value, account.UserPrincipalName);
					}

					// result.Value is reused for every step and every account. A failure logs a
					// "UPN|Error code = text. code" message and skips to the next account, so one
					// bad account does not stop the rest.
					if (result.Value < 0)
					{
						var msg = account.UserPrincipalName + "|Error code = " + BusinessErrorCodes.ToText(result.Value) + ". " + result.ErrorCodes.FirstOrDefault();
						TaskManager.WriteError(msg);
						result.InfoMessages.Add(msg);
						continue;
					}

					//Sync user for O365
					int accountId = result.Value;
					// Links the new local account to the tenant user. After this the account
					// counts as synced and is left out of later import lists.
					IntResult syncResult = Office365SyncController.Inst.SetUserSynchronizationWithO365(itemId, accountId, true);
					if (syncResult.Value < 0 || !syncResult.IsSuccess)
					{
						var msg = account.UserPrincipalName + "|Error code = " + BusinessErrorCodes.ToText(syncResult.Value) + ". " + syncResult.ErrorCodes.FirstOrDefault();
						TaskManager.WriteError(msg);
						result.InfoMessages.Add(msg);
						continue;
					}
					var settings = OrganizationController.GetUserGeneralSettings(itemId, accountId);


					if (syncUser != null)
					{
						// A null admin username compares as empty, so no account counts as the
						// admin then.
						bool isAdminUser = account.UserPrincipalName.Equals(orgSettings.Username ?? "", StringComparison.CurrentCultureIgnoreCase);
						bool adminPasswordNeverExpires = false;
						if (isAdminUser)
						{
							//take the password expiry of the organization's O365 admin account
							adminPasswordNeverExpires = mos.GetUserPasswordExpiryInfo(orgSettings, account.UserPrincipalName).PasswordNeverExpires;
						}


						// Name, address, job and most phone fields come from the tenant user. Home
						// phone, pager, notes and other local-only fields keep the new account's
						// current settings. Service level, location and two-factor provider come
						// from the caller.
						result.Value = OrganizationController.SetUserGeneralSettings(
						itemId, accountId, syncUser.DisplayName, settings.AlternateEmailAddress, string.Empty, false, //password
																													settings.Disabled, settings.Locked, settings.ExcludedFromIUReport,
						syncUser.FirstName, syncUser.Initials, syncUser.LastName, syncUser.Address, syncUser.City,
						syncUser.State, syncUser.Zip, syncUser.Country, syncUser.JobTitle, syncUser.Company,
						syncUser.Department, syncUser.Office, settings.Manager != null ? settings.Manager.AccountName : string.Empty,
						syncUser.BusinessPhone, syncUser.Fax, settings.HomePhone,
						syncUser.MobilePhone, settings.Pager, settings.WebPage, settings.Notes, settings.ExternalEmail, settings.SubscriberNumber,
						serviceLevelId, settings.IsVIP, settings.UserMustChangePassword, isAdminUser ? adminPasswordNeverExpires : settings.PasswordNeverExpires,
						locationId, account.TwoFactorProvider, settings.ExcludeFromMailchimpSync, settings.ScreenConnectAllowed,
						settings.DeviceProfileOverride, settings.AutoRenewPassword, settings.SavePasswordToVault, settings.ExcludeFromUsersWithoutManagerReport);

						if (result.Value < 0)
						{
							var msg = account.UserPrincipalName + "|Error code = " + BusinessErrorCodes.ToText(result.Value) + ". " + result.ErrorCodes.FirstOrDefault();
							TaskManager.WriteError(msg);
							result.InfoMessages.Add(msg);
							continue;
						}

						if (locationId > 0)
						{
							result.Value = OrganizationController.SetExchangeAccountLocationId(itemId, accountId, locationId);
						}
						// When locationId is 0 or less, this checks the non-negative value left by
						// SetUserGeneralSettings, so it passes.
						if (result.Value < 0)
						{
							var msg = account.UserPrincipalName + "|Error code = " + BusinessErrorCodes.ToText(result.Value) + ". " + result.ErrorCodes.FirstOrDefault();
							TaskManager.WriteError(msg);
							result.InfoMessages.Add(msg);
							continue;
						}

						// Location attributes are written to the directory only when the tenant
						// user has no country set.
						if (string.IsNullOrEmpty(syncUser.Country))
						{
							mos.SetAadUserLocationAttributes(account.UserPrincipalName, account.AzureObjectId, orgSettings);
						}
					}

					// A license-sync failure sets IsSuccess to false for the whole run, and
					// nothing resets it. The finally block then reports "Import failed" even if
					// other accounts succeed.
					var sync = Office365LicensesController.SyncUserO365Licenses(itemId, accountId, true, selectedUser);
					if (!sync.IsSuccess)
					{
						result.Value = -1;
						result.ErrorCodes = sync.ErrorCodes;
						result.IsSuccess = false;
						var msg = account.UserPrincipalName + "|Error code = " + BusinessErrorCodes.ToText(result.Value) + ". " + result.ErrorCodes.FirstOrDefault();
						TaskManager.WriteError(msg);
						result.InfoMessages.Add(msg);
						continue;
					}
					// Reached only after creation, linking, profile update and license sync all
					// succeed for this account.
					DataProvider.UpdateMosExchangeAccountPasswordSyncedStatus(itemId, accountId, true);
					result.InfoMessages.Add(account.UserPrincipalName + "|Success imported");
					TaskManager.Write("Success imported '" + account.UserPrincipalName + "'");
				}
			}
			catch (Exception ex)
			{
				// An exception ends the loop, so the remaining accounts are not imported. The
				// message has no principal name before the '|'.
				result.AddError("MICROSOFT_ONLINE_SERVICES_IMPORT_O365_USERS", ex);
				result.InfoMessages.Add($"|Error code = {result.Value}. {result.ErrorCodes.FirstOrDefault()}");
				TaskManager.WriteError(ex);
			}
			finally
			{
				if (!result.IsSuccess)
				{
					// Error codes "A" and "B" aggregate to "; A; B", which TrimStart turns into "
					// A; B".
					TaskManager.WriteError("Import failed. " + result.ErrorCodes.Aggregate("", (s, s1) => s + "; " + s1).TrimStart(';'));
					TaskManager.CompleteResultTask(result);
				}
				else
				{
					TaskManager.CompleteResultTask();
				}
			}
			return result;
		}

		public static int RunImportAADUsersTask(int itemId, List<ExchangeAccount> accounts, int locationId,
			int serviceLevelId, UserInfo selectedUser)
		{
			OrganizationO365Settings o365Settings = OrganizationController.GetOrganizationO365Settings(itemId);
			// This flag stops a second import from being queued while one is pending. It is set
			// before the task is created; if creating the task throws, it is cleared again.
			if (o365Settings.AADUsersImportPending)
			{
				return -2201;
			}
			o365Settings.AADUsersImportPending = true;
			OrganizationController.UpdateOrganizationO365Settings(itemId, o365Settings);

			try
			{
				// Get organization
				Organization org = OrganizationController.GetOrganization(itemId, false);

				// Only the principal name and display name of each account are serialized to JSON.
				// Other ExchangeAccount fields, such as TwoFactorProvider, are not passed to the
				// scheduled task.
				return SchedulerTaskHelper.CreateOneTimeTask(org.PackageId, "SCHEDULE_TASK_IMPORT_AZURE_AD_USERS",
					$"Import AAD Users. Organization '{org.Name}'",
					new[]
					{
						new ScheduleTaskParameterInfo
						{
							DataType = ScheduleTaskParameterType.String,
							ParameterId = "EXCHANE_ACCOUNTS_SERIALIZED",
							ParameterValue = JsonConvert.SerializeObject(accounts.Select(a => new AzureADImportedUser() { UserPrincipalName = a.UserPrincipalName, DisplayName = a.DisplayName }).ToArray())
						},
						new ScheduleTaskParameterInfo
						{
							DataType = ScheduleTaskParameterType.String,
							ParameterId = "INITIATOR_EMAIL",
							ParameterValue = UserController.GetUserInternally(SecurityContext.User.UserId).Email
						},
						new ScheduleTaskParameterInfo
						{
							DataType = ScheduleTaskParameterType.Int,
							ParameterId = "ITEM_ID",
							ParameterValue = itemId.ToString()
						},
						new ScheduleTaskParameterInfo
						{
							DataType = ScheduleTaskParameterType.Int,
							ParameterId = "LOCATION_ID",
							ParameterValue = locationId.ToString()
						},
						new ScheduleTaskParameterInfo
						{
							DataType = ScheduleTaskParameterType.Int,
							ParameterId = "SERVICE_LEVEL_ID",
							ParameterValue = serviceLevelId.ToString()
						},
						new ScheduleTaskParameterInfo
						{
							DataType = ScheduleTaskParameterType.Int,
							ParameterId = "SELECTED_USER_ID",
							ParameterValue = selectedUser.Id.ToString()
						}
					}, int.MaxValue);
			}
			catch
			{
				o365Settings.AADUsersImportPending = false;
				OrganizationController.UpdateOrganizationO365Settings(itemId, o365Settings);
				throw;
			}
		}

		public static O365ContractsResult GetResellerFreeContracts(int itemId)
		{
			O365ContractsResult result = TaskManager.StartResultTask<O365ContractsResult>("MICROSOFT_ONLINE_SERVICES", "GET_RESELLER_FREE_CONTRACTS");

			try
			{
				Organization org = OrganizationController.GetOrganization(itemId);
				if (org == null)
				{
					result.IsSuccess = false;
					result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
				}

				O365ContractsResult tenantsResult = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId),0).GetResellerContracts();
				if (!tenantsResult.IsSuccess)
				{
					// A failed reseller call becomes an exception carrying its first error code,
					// which the catch below records.
					throw new Exception(tenantsResult.ErrorCodes.First());
				}

				// Tenant ids already assigned to any organization's O365 settings count as used,
				// so these contracts are not offered again.
				var organizationSettings = OrganizationController.GetAllOrganizationSettings<OrganizationO365Settings>("O365Settings");

				IEnumerable<Guid?> usedTenantIds = organizationSettings.Where(z => z.TenantId != null).Select(x => x.TenantId);

				// Keeps only Customer contracts whose tenant id no organization has claimed.
				result.Value = tenantsResult.Value.Where((x, i) => !usedTenantIds.Contains(x.TenantId) && x.Type == O365ContractTypes.Customer).ToList();
			}
			catch (Exception ex)
			{
				result.AddError("MICROSOFT_ONLINE_SERVICES_GET_RESELLER_FREE_CONTRACTS", ex);
				TaskManager.WriteError(ex);
			}
			finally
			{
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

		internal static int GetMosServiceId(int packageId)
		{
			// Looks up the package's MicrosoftOnlineServices service. The other methods pass this
			// id, with 0, to GetMicrosoftOnlineServices.
			return PackageController.GetPackageServiceId(packageId, "MicrosoftOnlineServices");
		}
	}
}
