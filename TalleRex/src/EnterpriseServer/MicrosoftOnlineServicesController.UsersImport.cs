/*
 * Pulls users from a Microsoft Online Services tenant into a hosted organization and reports on
 * those users. Most entry points look up the organization by item id, find its package's
 * MicrosoftOnlineServices service through GetMosServiceId, and build a proxy for that service with
 * GetMicrosoftOnlineServices before calling the tenant. GetO365OrgUsersForImport lists tenant
 * users whose principal names are not yet synced, and ImportO365Users turns chosen accounts into
 * local users one at a time, after a quota check and a domain check. RunImportAADUsersTask instead
 * queues the import as a one-time scheduled task, guarded by a pending flag stored in the
 * organization's O365 settings. Task-manager calls wrap most operations, so errors are written to
 * the running task log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.HostedSolution;
using TalleRex.CoreEnterpriseServer.Base.Azure;
using TalleRex.CoreEnterpriseServer.Base.Database;
using TalleRex.CoreEnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.CoreEnterpriseServer.Code.Common;
using TalleRex.CoreEnterpriseServer.Code.Database;
using TalleRex.CoreEnterpriseServer.Code.HostedSolution;
using TalleRex.CoreEnterpriseServer.Code.Scheduling;
using TalleRex.CoreEnterpriseServer.Code.Scheduling.Helper;
using TalleRex.Core.Common.Azure;
using TalleRex.Core.Common.Database;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.ResultObjects;
using TalleRex.Core.Common.Shared;
using TalleRex.CoreEsToServerProxy;
using TalleRex.CoreEsToServerProxy.Proxy;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Extensions;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer
{
    public partial class MicrosoftOnlineServicesController: BaseDbContextController, IMicrosoftOnlineServicesController
    {
        /// <summary>
        /// Throws when the organization is missing; otherwise it returns the strings the service
        /// lists for the tenant id passed in, not for a tenant read from the organization's
        /// settings.
        /// </summary>
        public List<string> GetO365Users(int itemId, string tenantId)
        {
            var organization = _organizationController.Value.GetOrganization(itemId);
            if (organization == null)
            {
                throw new NullReferenceException("Organization not found");
            }

            var mos = GetMicrosoftOnlineServices(GetMosServiceId(organization.PackageId));
            return mos.GetAllTenantUsers(tenantId).ToList();
        }

        /// <summary>
        /// ret starts as an empty array and is replaced only when the utility finds a service for
        /// the item, so an item with no service gives an empty array rather than null.
        /// </summary>
        public UserStrongAuthentication[] GetAADUsersStrongAuthenticationData(int itemId)
        {
            UserStrongAuthentication[] ret = new UserStrongAuthentication[] { };
            _taskManager.Value.RunActionInsideTask("MICROSOFT_ONLINE_SERVICES", "GetAADUsersStrongAuthenticationData", () =>
            {
                OrganizationO365Settings o365Settings;
                var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out o365Settings, itemId);
                if (mos != null)
                {
                    ret = mos.GetAADUsersStrongAuthenticationData(o365Settings);
                }
            });
            return ret;
        }

        /// <summary>
        /// Walks every package of the effective user and every O365 organization in each package.
        /// Data is collected only for organizations whose general settings require MFA for all
        /// users, and each of those calls the per-item overload, which runs its own task.
        /// </summary>
        public Dictionary<Organization, UserStrongAuthentication[]> GetAADUsersStrongAuthenticationData()
        {
            var ret = new Dictionary<Organization, UserStrongAuthentication[]>();
            var myPackages = _packageController.Value.GetMyPackages(_securityContext.Value.User.EffectiveUserId);
            foreach (var package in myPackages)
            {
                _microsoftOnlineServiceUtils.Value.ProcessActionForAllO365Organizations(package.PackageId, (organization, packageId, o365Settings, mos) =>
                {
                    if (_organizationController.Value.GetOrganizationGeneralSettings(organization.Id).RequireAllUsersEnableMFA)
                    {
                        ret[organization] = GetAADUsersStrongAuthenticationData(organization.Id);
                    }
                });
            }
            return ret;
        }

        public List<OrganizationUser> GetO365OrgUsersForImport(int itemId, bool withLog = true)
        {
            var organization = _organizationController.Value.GetOrganization(itemId, withLog);
            if (organization == null)
            {
                throw new NullReferenceException("Organization not found");
            }
            var syncedUsers = _organizationController.Value.GetOrganizationO365Users(itemId);
            var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
            var mos = GetMicrosoftOnlineServices(GetMosServiceId(organization.PackageId));
            var result = mos
                .GetAllO365OrgUsers(o365Settings)
                .ToList()
                .Where(x => syncedUsers.All(z => z.UserPrincipalName.ToLower() != x.UserPrincipalName.ToLower())).ToList();
            return result;
        }

        /// <summary>
        /// Matches any domain ending in onmicrosoft.com, ignoring case, so 'a.OnMicrosoft.com'
        /// returns true; a null domain throws when ToLower is called.
        /// </summary>
        public bool IsOnMicrosoftDomain(string domain)
        {
            return domain.ToLower().EndsWith("onmicrosoft.com", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Imports the chosen accounts in two passes. The first pass checks every account's domain
        /// and returns before any user is created; the second creates and configures users one by
        /// one. A failure for one account in the second pass is logged and added to InfoMessages,
        /// then the loop moves on, so result.Value ends up holding the outcome of the last step
        /// that ran.
        /// </summary>
        public IntResult ImportO365Users(int itemId, List<ExchangeAccount> accounts, int locationId,
            int serviceLevelId, UserInfo selectedUser)
        {
            var result = _taskManager.Value.StartResultTask<IntResult>("MICROSOFT_ONLINE_SERVICES", "IMPORT_O365_USERS");
            try
            {
                var organization = _organizationController.Value.GetOrganization(itemId);
                if (organization == null)
                {
                    result.IsSuccess = false;
                    result.AddError("", new NullReferenceException("Organization not found"));
                    return result;
                }
                // The quota is checked for the whole batch at once, so a batch that would exceed
                // the allocation by even one user imports nobody.
                if (!CheckO365UserQuota(itemId, accounts.Count))
                {
                    result.IsSuccess = false;
                    result.Value = -3109;
                    return result;
                }
                var domains = _organizationController.Value.GetOrganizationDomains(itemId);
                foreach (var account in accounts)
                {
                    // The domain is the text after the last '@'; a name without '@' gives the
                    // whole name.
                    var domainName = account.UserPrincipalName.Split('@').LastOrDefault();
                    var existingDomain = domains.FirstOrDefault(x =>
                        x.DomainName.Equals(domainName, StringComparison.InvariantCultureIgnoreCase));
                    // A domain that is neither an onmicrosoft.com domain nor registered to the
                    // organization stops the whole import with a negative code. A registered
                    // domain is also checked by IsO365Domain, and any negative result from it is
                    // returned as it is.
                    if (!IsOnMicrosoftDomain(domainName) && existingDomain == null)
                    {
                        result.Value = -3115;
                        return result;
                    }
                    if (existingDomain != null)
                    {
                        var checkIo365 = IsO365Domain(itemId, existingDomain.DomainId);
                        if (checkIo365 < 0)
                        {
                            result.Value = checkIo365;
                            return result;
                        }
                    }
                }

                // Fetched without logging so each account can be matched to its tenant record.
                // Accounts that are already synced are missing from this list and get no tenant
                // record below.
                var o365OrgUsersForImport = GetO365OrgUsersForImport(itemId, false);
                var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                var mos = GetMicrosoftOnlineServices(GetMosServiceId(organization.PackageId));
                foreach (var account in accounts)
                {
                    // Both name parts come from the principal name, the text before the first '@'
                    // and after the last one. Accounts that have a tenant record get their names
                    // replaced later through SetUserGeneralSettings.
                    var firstName = account.UserPrincipalName.Split('@').FirstOrDefault();
                    var lastName = account.UserPrincipalName.Split('@').LastOrDefault();
                    var userPassword = "";
                    var o365OrgUser = o365OrgUsersForImport.FirstOrDefault(a =>
                        string.Equals(a.UserPrincipalName, account.UserPrincipalName, StringComparison.InvariantCultureIgnoreCase));
                    // The account is enabled unless its tenant record exists and is disabled. A
                    // fresh random password is generated for each account, and CreateUser fills
                    // userPassword by reference.
                    result.Value = _organizationController.Value.CreateUser(itemId, account.DisplayName, firstName, lastName, PasswordGenerator.GenerateRandomPassword(10, 5),
                        firstName,
                        o365OrgUser == null || !o365OrgUser.Disabled, false, null, ref userPassword);
                    // When the package has no Exchange service, the principal name is written
                    // directly as the new account's primary email address.
                    if (result.Value > 0 && _packageController.Value.GetPackageServiceId(organization.PackageId , "Exchange") == 0)
                    {
                        _dataProvider.Value.UpdateExchangeAccountPrimaryEmailAddress(result.Value, account.UserPrincipalName);
                    }

                    if (result.Value < 0)
                    {
                        var err = $"{account.UserPrincipalName}|Error code = {BusinessErrorCodes.ToText(result.Value)}. {result.ErrorCodes.FirstOrDefault()}";
                        _taskManager.Value.WriteError(err);
                        result.InfoMessages.Add(err);
                        continue;
                    }
                    var accountId = result.Value;
                    // Links the new account to the tenant for synchronization. A failure here
                    // skips the remaining steps for this account, while the user it has just
                    // created stays.
                    var sync = _office365SyncController.Value.SetUserSynchronizationWithO365(itemId, accountId, true, false, false);
                    if (sync.Value < 0 || !sync.IsSuccess)
                    {
                        var err = $"{account.UserPrincipalName}|Error code = {BusinessErrorCodes.ToText(sync.Value)}. {sync.ErrorCodes.FirstOrDefault()}";
                        _taskManager.Value.WriteError(err);
                        result.InfoMessages.Add(err);
                        continue;
                    }

                    var settings = _organizationController.Value.GetUserGeneralSettings(itemId, accountId);
                    if (o365OrgUser != null)
                    {
                        // Only the account whose principal name equals the stored service
                        // username, ignoring case, reads its password-expiry flag from the tenant;
                        // every other account keeps its local PasswordNeverExpires value.
                        var isSvcAccount = account.UserPrincipalName.Equals(o365Settings.Username ?? "", StringComparison.CurrentCultureIgnoreCase);
                        var nvpExpiry = false;
                        if (isSvcAccount)
                        {
                            nvpExpiry = mos.GetUserPasswordExpiryInfo(o365Settings, account.UserPrincipalName)
                                .PasswordNeverExpires;
                        }

                        // Profile fields come from the tenant record; fields it does not supply
                        // here, such as home phone, pager and notes, are kept from the local
                        // settings. Service level, location and the account's two-factor provider
                        // come from this call's inputs.
                        result.Value = _organizationController.Value.SetUserGeneralSettings(itemId, accountId, o365OrgUser.DisplayName,
                            settings.AlternateEmailAddress,
                            string.Empty, false, settings.Disabled, settings.Locked, settings.ExcludedFromIUReport, o365OrgUser.FirstName,
                            o365OrgUser.Initials, o365OrgUser.LastName,
                            o365OrgUser.Address, o365OrgUser.City, o365OrgUser.State, o365OrgUser.Zip, o365OrgUser.Country,
                            o365OrgUser.JobTitle, o365OrgUser.Company,
                            o365OrgUser.Department, o365OrgUser.Office, settings.Manager != null ? settings.Manager.AccountName : string.Empty,
                            o365OrgUser.BusinessPhone, o365OrgUser.Fax,
                            settings.HomePhone, o365OrgUser.MobilePhone, settings.Pager, settings.WebPage, settings.Notes,
                            settings.ExternalEmail, settings.SubscriberNumber,
                            serviceLevelId, settings.IsVIP, settings.UserMustChangePassword,
                            isSvcAccount ? nvpExpiry : settings.PasswordNeverExpires, locationId, account.TwoFactorProvider,
                            settings.ExcludeFromMailchimpSync,
                            settings.ScreenConnectAllowed, settings.DeviceProfileOverride,
                            settings.AutoRenewPassword,
                            settings.SavePasswordToVault, settings.ExcludeFromUsersWithoutManagerReport);
                        if (result.Value < 0)
                        {
                            var err = $"{account.UserPrincipalName}|Error code = {BusinessErrorCodes.ToText(result.Value)}. {result.ErrorCodes.FirstOrDefault()}";
                            _taskManager.Value.WriteError(err);
                            result.InfoMessages.Add(err);
                            continue;
                        }
                        // When locationId is 0 or less, this step is skipped and the check below
                        // tests the value returned by SetUserGeneralSettings instead.
                        if (locationId > 0)
                        {
                            result.Value = _organizationController.Value.SetExchangeAccountLocationId(itemId, accountId, locationId);
                        }
                        if (result.Value < 0)
                        {
                            var err = $"{account.UserPrincipalName}|Error code = {BusinessErrorCodes.ToText(result.Value)}. {result.ErrorCodes.FirstOrDefault()}";
                            _taskManager.Value.WriteError(err);
                            result.InfoMessages.Add(err);
                            continue;
                        }
                        // Location attributes are pushed to Azure AD only when the tenant record
                        // has no country.
                        if (o365OrgUser.Country.IsNullOrEmpty())
                        {
                            mos.SetAadUserLocationAttributes(account.UserPrincipalName, account.AzureObjectId, o365Settings);
                        }
                    }
                    // Runs for every created and synced account, including those without a tenant
                    // record. A failure sets IsSuccess to false, so the finally block reports the
                    // whole import as failed even though the loop goes on to the next account.
                    var sycLicenses = _office365LicensesController.Value.SyncUserO365Licenses(itemId, accountId, true, selectedUser);
                    if (!sycLicenses.IsSuccess)
                    {
                        result.Value = -1;
                        result.ErrorCodes = sycLicenses.ErrorCodes;
                        result.IsSuccess = false;
                        var err = $"{account.UserPrincipalName}|Error code = {BusinessErrorCodes.ToText(result.Value)}. {result.ErrorCodes.FirstOrDefault()}";
                        _taskManager.Value.WriteError(err);
                        result.InfoMessages.Add(err);
                        continue;
                    }
                    // Reached only after every step for this account has succeeded.
                    _dataProvider.Value.UpdateMosExchangeAccountPasswordSyncedStatus(itemId, accountId, true);
                    result.InfoMessages.Add(account.UserPrincipalName + "|" + "Success imported");
                    _taskManager.Value.Write($"Success imported '{account.UserPrincipalName}'");
                }
            }
            catch (Exception ex)
            {
                // An exception stops the remaining accounts, and users already created stay. The
                // message joins InfoMessages with nothing before its '|'.
                result.AddError("MICROSOFT_ONLINE_SERVICES_IMPORT_O365_USERS", ex);
                result.InfoMessages.Add($"|Error code = {result.Value}. {result.ErrorCodes.FirstOrDefault()}");
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                // The result is handed to CompleteResultTask only on failure. Error codes are
                // joined with '; ' and the leading ';' is trimmed, so codes A and B are logged as
                // ' A; B'.
                if (!result.IsSuccess)
                {
                    _taskManager.Value.WriteError("Import failed. " + result.ErrorCodes.Aggregate("",
                        (s, s1) => s + "; " + s1).TrimStart(';'));
                    _taskManager.Value.CompleteResultTask(result);
                }
                else
                {
                    _taskManager.Value.CompleteResultTask();
                }
            }
            return result;
        }

        /// <summary>
        /// Returns -2201 without scheduling when an import is already flagged as pending for the
        /// organization; otherwise it returns whatever CreateOneTimeTask gives.
        /// </summary>
        public int RunImportAADUsersTask(int itemId, List<ExchangeAccount> accounts, int locationId,
            int serviceLevelId, UserInfo selectedUser)
        {
            var o365settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
            if (o365settings.AADUsersImportPending)
            {
                return -2201;
            }
            // The flag is saved before the task is created; a failure while scheduling clears it
            // again before the exception goes on.
            o365settings.AADUsersImportPending = true;
            _organizationController.Value.UpdateOrganizationO365Settings(itemId, o365settings);

            try
            {
                var organization = _organizationController.Value.GetOrganization(itemId, false);
                // Only the principal name and display name of each account are serialized to JSON
                // for the task. The initiator's email is read from the current user's record. Any
                // exception while the parameters are built, including a null selectedUser when its
                // Id is read, reaches the catch that clears the pending flag.
                return _schedulerTaskHelper.Value.CreateOneTimeTask(organization.PackageId, "SCHEDULE_TASK_IMPORT_AZURE_AD_USERS", $"Import AAD Users. Organization '{organization.Name}'", new ScheduleTaskParameterInfo[]
                    {
                        new ScheduleTaskParameterInfo
                        {
                            DataType = ScheduleTaskParameterType.String,
                            ParameterId = "EXCHANE_ACCOUNTS_SERIALIZED",
                            ParameterValue = JsonConvert.SerializeObject(accounts.Select(a => new AzureADImportedUser
                            {
                                UserPrincipalName = a.UserPrincipalName,
                                DisplayName = a.DisplayName
                            }).ToArray())
                        },
                        new ScheduleTaskParameterInfo
                        {
                            DataType = ScheduleTaskParameterType.String,
                            ParameterId = "INITIATOR_EMAIL",
                            ParameterValue = _userController.Value.GetUserInternally(_securityContext.Value.User.UserId).Email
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
                    },
                    int.MaxValue);
            }
            catch
            {
                o365settings.AADUsersImportPending = false;
                _organizationController.Value.UpdateOrganizationO365Settings(itemId, o365settings);
                throw;
            }
        }

        /// <summary>
        /// Returns the package service's reseller contracts of type Resale whose tenant id is not
        /// used in the O365 settings of any organization, not just of this one.
        /// </summary>
        public O365ContractsResult GetResellerFreeContracts(int itemId)
        {
            var O365Contracts = _taskManager.Value.StartResultTask<O365ContractsResult>("MICROSOFT_ONLINE_SERVICES", "GET_RESELLER_FREE_CONTRACTS");
            try
            {
                var organization = _organizationController.Value.GetOrganization(itemId);
                if (organization == null)
                {
                    O365Contracts.IsSuccess = false;
                    O365Contracts.AddError("", new NullReferenceException("Organization not found"));
                    return O365Contracts;
                }

                var mos = GetMicrosoftOnlineServices(GetMosServiceId(organization.PackageId));
                var contractsResult = mos.GetResellerContracts();
                if (!contractsResult.IsSuccess)
                {
                    // A failed contract query becomes an exception carrying its first error code,
                    // and the catch below records it in the result.
                    throw new Exception(contractsResult.ErrorCodes.First());
                }
                var organizationSettings = _organizationController.Value.GetAllOrganizationSettings<OrganizationO365Settings>("O365Settings");
                // usedTenantIds is a deferred LINQ query, so the settings list is scanned again
                // for each contract tested below.
                var usedTenantIds = organizationSettings.Where(z => z.TenantId.HasValue).Select(x => x.TenantId);
                O365Contracts.Value = contractsResult.Value.Where(x => !usedTenantIds.Contains(x.TenantId) && x.Type == O365ContractTypes.Resale).ToList();
            }
            catch (Exception ex)
            {
                O365Contracts.AddError("MICROSOFT_ONLINE_SERVICES_GET_RESELLER_FREE_CONTRACTS", ex);
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                if (!O365Contracts.IsSuccess)
                {
                    _taskManager.Value.CompleteResultTask(O365Contracts);
                }
                else
                {
                    _taskManager.Value.CompleteResultTask();
                }
            }
            return O365Contracts;
        }

        /// <summary>
        /// Looks up the package's service id by the group name 'MicrosoftOnlineServices'; the
        /// import uses the same lookup with 'Exchange' and treats 0 as no such service.
        /// </summary>
        public int GetMosServiceId(int packageId)
        {
            return _packageController.Value.GetPackageServiceId(packageId, "MicrosoftOnlineServices");
        }

        /// <summary>
        /// Creates a new proxy on every call and initializes it with additional settings looked up
        /// for the service and, when given, the item; itemId defaults to 0.
        /// </summary>
        public CoreEsToServerProxy.Proxy.MicrosoftOnlineServices GetMicrosoftOnlineServices(int serviceId, int itemId = 0)
        {
            var mos = new CoreEsToServerProxy.Proxy.MicrosoftOnlineServices();
            var serviceSettings = _microsoftOnlineServiceUtils.Value.GetMsolServiceAdditionalSettings(serviceId, itemId);
            ServiceProviderProxy.Init(_apiEnviromentHelper, _serverController.Value, mos, serviceId, serviceSettings);
            return mos;
        }

        /// <summary>
        /// Returns false when no statistics come back and true when the allocation is -1. Otherwise
        /// the new users must fit: 8 existing plus 2 new against 10 allocated passes, while 3 new
        /// would fail.
        /// </summary>
        public bool CheckO365UserQuota(int itemId, int newUsersCount = 1, bool withLog = false)
        {
            var stats = _organizationController.Value.OrganizationStatisticsSelectively(itemId, true, false, false);
            if (stats == null)
            {
                return false;
            }
            if (stats.AllocatedO365Users == -1)
            {
                return true;
            }
            return (stats.O365Users + newUsersCount) <= stats.AllocatedO365Users;
        }

        /// <summary>
        /// Any exception, including a missing organization, is written to the task log and the
        /// method returns false, so false can mean either that the name is taken or that the check
        /// itself failed.
        /// </summary>
        public bool CheckO365UserAvailability(int itemId, string userPrincipalName)
        {
            _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "CheckO365UserAvailability");
            bool available = false;
            try
            {
                var organization = _organizationController.Value.GetOrganization(itemId);
                if (organization == null)
                {
                    throw new NullReferenceException("Organization not found");
                }
                var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                var mos = GetMicrosoftOnlineServices(GetMosServiceId(organization.PackageId));
                available = mos.CheckO365UserAvailability(o365Settings, userPrincipalName);

            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
            return available;
        }

        /// <summary>
        /// Builds a proxy from the service id alone, with no item, and returns the proxy's own
        /// verification result unchanged.
        /// </summary>
        public IntResult VerifyServiceSettings(int serviceId)
        {
            var mos = GetMicrosoftOnlineServices(serviceId);
            return mos.VerifyServiceSettings();
        }
    }
}
