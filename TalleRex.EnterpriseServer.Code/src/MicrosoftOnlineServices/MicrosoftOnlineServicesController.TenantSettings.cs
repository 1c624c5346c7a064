/*
 * Reads and changes one organization's tenant-level Microsoft online settings, such as Entra ID
 * policies, Intune settings, login branding and PowerShell modules, and keeps the organization's
 * O365 domains in step with the database. Most public methods resolve the service client and its
 * O365 settings from the item id, then run one remote call inside a named task through the task
 * manager. The result is a local variable that the lambda fills in. Entra ID licence lookups read
 * the database directly. The private helpers compare local users with Azure accounts, repair their
 * identities and push attributes to AD. The domain methods call the tenant first and then record
 * the outcome with UpdateDomainMosSettings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Base.Access;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Base.RDS;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.ResultObjects;
using Microsoft.EntityFrameworkCore;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
    {
        /// <summary>
        /// The lambda assigns the captured result, so the value is only known after
        /// RunActionInsideTask returns. The later getters in this file follow the same shape under
        /// their own task names.
        /// </summary>
        public EnterpriseStateRoaming GetEnterpriseStateRoamingModel(int itemId, bool suppressErrorLog = false)
        {
            EnterpriseStateRoaming result = null;

            _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "GET_ENTERPRISE_STATE_ROAMING_MODEL",
                () =>
                {
                    // Both the service and the o365Settings passed to the remote call come from
                    // itemId. The settings arrive through the out parameter, so they are only
                    // usable alongside a non-null service.
                    var msOnlineService = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, itemId);

                    // When no service resolves for the item, nothing is called and the method
                    // returns null. A caller cannot tell this apart from a tenant that has no
                    // model.
                    if (msOnlineService != null)
                    {
                        result = msOnlineService.GetEnterpriseStateRoamingModel(o365Settings);
                    }
                }, suppressErrorLog);

            // Read after the task call, when the lambda has already written result or left it
            // null.
            return result;
        }

        /// <summary>
        /// Follows the same resolve-then-call path as the roaming model, but calls
        /// GetIntuneAndroidStoreSettings on the service.
        /// </summary>
        public IntuneAndroidManagedStoreSettings GetIntuneAndroidManagedStoreSettings(int itemId, bool suppressErrorLog = false)
        {
            IntuneAndroidManagedStoreSettings result = null;

            _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "GET_INTUNE_ANDROID_MANAGED_STORE_SETTINGS",
                () =>
                {
                    var msOnlineService = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, itemId);

                    if (msOnlineService != null)
                    {
                        result = msOnlineService.GetIntuneAndroidStoreSettings(o365Settings);
                    }
                }, suppressErrorLog);

            return result;
        }

        /// <summary>
        /// Returns null both when no service is resolved for itemId and when the service itself
        /// yields nothing.
        /// </summary>
        public IntuneApplePushNotificationCertificate GetIntuneApplePushNotificationCertificate(int itemId, bool suppressErrorLog = false)
        {
            IntuneApplePushNotificationCertificate result = null;

            _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "GET_INTUNE_APPLE_PUSH_NOTIFICATION_CERTIFICATE",
                () =>
                {
                    var msOnlineService = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, itemId);

                    if (msOnlineService != null)
                    {
                        result = msOnlineService.GetIntuneApplePushNotificationCertificate(o365Settings);
                    }
                }, suppressErrorLog);

            return result;
        }

        /// <summary>
        /// Unlike most getters here, the response object carries its own error state. A failed API
        /// call is downgraded to a task warning and a null result instead of returning the
        /// error-bearing model.
        /// </summary>
        public PasswordResetPoliciesModel GetPasswordResetPoliciesModel(int itemId, bool suppressErrorLog = false)
        {
            PasswordResetPoliciesModel result = null;

            _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "GET_PASSWORD_RESET_POLICIES_MODEL",
                () =>
                {
                    var msOnlineService = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, itemId);

                    if (msOnlineService != null)
                    {
                        var response = msOnlineService.GetPasswordResetPoliciesModel(o365Settings);

                        // On error, the warning records the API URL, the organization id, the
                        // status code cast to its integer value and the raw error content. The
                        // result is left null.
                        if (response.HasErrors)
                        {
                            _taskManager.WriteWarning(
                                $"Unsuccessful api call: '{response.ApiUrl}' for Organization Id:'{itemId}'. " +
                                $"Status Code: '{(int)response.ErrorStatusCode}'. Error Content: '{response.ErrorResponseContent}'.");
                        }
                        else
                        {
                            // Only a response without errors reaches the caller, so a non-null
                            // return means the API call succeeded.
                            result = response;
                        }                       
                    }
                }, suppressErrorLog);
            return result;
        }

        /// <summary>
        /// Passes the service's model straight through with no HasErrors check.
        /// </summary>
        public UserSettingsModel GetUserSettingsModel(int itemId, bool suppressErrorLog = false)
        {
            UserSettingsModel result = null;

            _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "GET_USER_SETTINGS_MODEL",
                () =>
                {
                    var msOnlineService = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, itemId);

                    if (msOnlineService != null)
                    {
                        result = msOnlineService.GetUserSettingsModel(o365Settings);
                    }
                }, suppressErrorLog);
            return result;
        }

        /// <summary>
        /// Returns null when the organization has no resolvable service.
        /// </summary>
        public AuthorizationPolicy GetAuthorizationPolicy(int itemId, bool suppressErrorLog = false)
        {
            AuthorizationPolicy result = null;

            _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "GET_AUTHORIZATION_POLICY",
                () =>
                {
                    var msOnlineService = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, itemId);

                    if (msOnlineService != null)
                    {
                        result = msOnlineService.GetAuthorizationPolicy(o365Settings);
                    }
                }, suppressErrorLog);
            return result;
        }

        /// <summary>
        /// Does nothing if no service resolves. There is no return value, so the caller cannot tell
        /// a skipped update from a completed one.
        /// </summary>
        public void UpdateAuthorizationPolicyUserConsent(int itemId, AuthorizationPolicyUserConsent userConsent, bool suppressErrorLog = false)
        {
            _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "UPDATE_AUTHORIZATION_POLICY_USER_CONSENT",
                () =>
                {
                    var msOnlineService = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, itemId);

                    if (msOnlineService != null)
                    {
                        msOnlineService.UpdateAuthorizationPolicyUserConsent(o365Settings, userConsent);
                    }
                }, suppressErrorLog);
        }

        /// <summary>
        /// Needs no O365 settings, only the module name. The settings from the out parameter go
        /// unused. Error logging is always on here, and a missing service yields false, the same
        /// answer as an absent module.
        /// </summary>
        public bool IsPowershellModuleInstalled(int itemId, string name)
        {
            bool result = false;

            _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "IS_POWERSHELL_MODULE_INSTALLED",
                () =>
                {
                    var msOnlineService = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, itemId);

                    if (msOnlineService != null)
                    {
                        result = msOnlineService.IsPowershellModuleInstalled(name);
                    }
                }, suppressErrorLog: false);

            return result;
        }

        /// <summary>
        /// Silently skips the install when no service resolves for the item.
        /// </summary>
        public void InstallPowershellModule(int itemId, string name)
        {
            _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "INSTALL_POWERSHELL_MODULE",
                () =>
                {
                    var msOnlineService = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, itemId);

                    if (msOnlineService != null)
                    {
                        msOnlineService.InstallPowershellModule(name);
                    }
                }, suppressErrorLog: false);
        }

        /// <summary>
        /// Gets the default login branding in the same way as the other getters, with null when no
        /// service is found.
        /// </summary>
        public LoginTenantBrandings GetLoginTenantBrandingsDefault(int itemId, bool suppressErrorLog = false)
        {
            LoginTenantBrandings result = null;

            _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "GET_LOGIN_TENANT_BRANDINGS_DEFAULT",
                () =>
                {
                    var msOnlineService = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, itemId);

                    if (msOnlineService != null)
                    {
                        result = msOnlineService.GetLoginTenantBrandingsDefault(o365Settings);
                    }
                }, suppressErrorLog);
            return result;
        }

        /// <summary>
        /// An iterator: nothing is queried until the sequence is enumerated, and every fresh
        /// enumeration queries the database and looks up the accounts again. Distinct makes a user
        /// with several qualifying licences appear once. For example, licence rows for accounts 5,
        /// 5 and 7 yield the accounts for 5 and 7.
        /// </summary>
        public IEnumerable<ExchangeAccount> GetUsersWithEntraIdLicense(int itemId, bool entraIdP1Requires, bool entraIdP2Requires)
        {
            var o365Licenses = GetEntraIdOffice365Licenses(itemId, entraIdP1Requires, entraIdP2Requires);
            var accountIds = o365Licenses.Select(l => l.AccountID).Distinct();

            foreach (var accId in accountIds)
            {
                // One account lookup per distinct id, in the order the ids first appear in the
                // licence array.
                var exAcc = _exchangeServerController.Value.GetAccount(itemId, accId, false);
                yield return exAcc;
            }
        }

        /// <summary>
        /// Returns the organization's licence rows whose offer includes the P1 and/or P2 resource
        /// group, as selected by the flags. With both flags false the Any predicate fails for every
        /// group, so the array is empty. With only P1 true, offers holding just the P2 group are
        /// excluded.
        /// </summary>
        public O365UserLicensesEntity[] GetEntraIdOffice365Licenses(int itemId, bool entraIdP1Requires, bool entraIdP2Requires)
        {
            // The names are compared against the enum members' ToString text, so stored resource
            // group names must match those member names exactly.
            var entraIdP1 = O365ResourceGroups.MicrosoftEntraIDP1.ToString();
            var entraIdP2 = O365ResourceGroups.MicrosoftEntraIDP2.ToString();

            // The context is disposed when the method ends. ToArray materializes the rows first,
            // and AsNoTracking leaves them detached from the disposed context.
            using var context = _dbContextFactory.Create();
            // The ResourceGroup.Name filter becomes part of the query, so it works even though
            // Include loads only the offer's resource-group links and not each ResourceGroup.
            return context.O365UserLicenses
                .Include(l => l.Offer.O365OfferResourceGroups)
                          .AsNoTracking()
                .Where(l => l.ItemID == itemId &&
                            l.Offer.O365OfferResourceGroups
                             .Any(r => (entraIdP1Requires && r.ResourceGroup.Name == entraIdP1) ||
                                       (entraIdP2Requires && r.ResourceGroup.Name == entraIdP2)))
                .ToArray();
        }

        /// <summary>
        /// Returns the service's model directly. Unlike the password-reset and security-defaults
        /// getters, it does not check for an error state.
        /// </summary>
        public MfaExpandedTenantModel GetMfaExpandedTenantModel(int itemId, bool suppressErrorLog = false)
        {
            MfaExpandedTenantModel result = null;

            _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "GET_MFA_EXPANDED_TENANT_MODEL",
                () =>
                {
                    var msOnlineService = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, itemId);
                    if (msOnlineService != null)
                    {
                        result = msOnlineService.GetMFAExpandedTenantModel(o365Settings);
                    }
                }, suppressErrorLog);
            return result;
        }

        /// <summary>
        /// Adds a second guard: the remote call is made only when IsO365SettingsSetUp accepts the
        /// settings. Otherwise it returns null without contacting the tenant.
        /// </summary>
        public SecurityDefaultsPolicy GetSecurityDefaultsPolicy(int itemId, bool suppressErrorLog = false)
        {
            SecurityDefaultsPolicy result = null;

            _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "GET_SECURITY_DEFAULTS_POLICY",
                () =>
                {
                    var msOnlineService = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, itemId);

                    // Both conditions must hold. An organization whose service resolves but whose
                    // settings are not set up is treated like one with no service.
                    if (msOnlineService != null && _organizationController.Value.IsO365SettingsSetUp(o365Settings))
                    {
                        var response = msOnlineService.GetSecurityDefaultsPolicy(o365Settings);

                        // An API error is logged as a warning with the URL, status code and
                        // content, and the result stays null.
                        if (response.HasErrors)
                        {
                            _taskManager.WriteWarning(
                                $"Error on execute api call: '{response.ApiUrl}' for Organization Id:'{itemId}'. " +
                                $"Status Code: '{(int)response.ErrorStatusCode}'. Error Content: '{response.ErrorResponseContent}'.");
                        }
                        else
                        {
                            result = response;
                        }
                    }
                }, suppressErrorLog);

            return result;
        }

        /// <summary>
        /// Uses the same two guards as GetSecurityDefaultsPolicy, so an organization with
        /// incomplete O365 settings is left unchanged without notice. Error logging is always
        /// enabled.
        /// </summary>
        public void UpdateSecurityDefaultsPolicy(int itemId, SecurityDefaultsPolicy policy)
        {
            _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "UPDATE_SECURITY_DEFAULTS_POLICY",
                () =>
                {
                    var msOnlineService = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, itemId);

                    if (msOnlineService != null && _organizationController.Value.IsO365SettingsSetUp(o365Settings))
                    {
                        msOnlineService.UpdateSecurityDefaultsPolicy(o365Settings, policy);

                        // Azure AD propagates security defaults asynchronously; a short delay gives the change
                        // time to propagate before any following operations run.
                        const int PropagationDelaySeconds = 3;
                        // Blocks the calling thread synchronously for the full three seconds. The
                        // wait happens only after an update was actually sent.
                        Task.Delay(TimeSpan.FromSeconds(PropagationDelaySeconds)).GetAwaiter().GetResult();

                        _taskManager.Write(
                            $"Security defaults policy updated for organization {itemId}. " +
                            $"Waited {PropagationDelaySeconds} seconds for Azure propagation.");
                    }
                }, suppressErrorLog: false);
        }

        private bool IsGeneralTenantAdmin(string upn)
        {
            return upn.StartsWith("admin@", StringComparison.InvariantCultureIgnoreCase) && upn.EndsWith("onmicrosoft.com", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Updates the passed user objects in place and persists each change. A null or empty
        /// azureUsers array finds no matches, so nothing changes.
        /// </summary>
        private void RestoreUserIdentities(int itemId, List<OrganizationUser> users, ExchangeAccount[] azureUsers)
        {
            foreach (var user in users)
            {
                // Tries three case-insensitive matches in one predicate: object id, then UPN, then
                // the local primary email against the Azure UPN. The first Azure account
                // satisfying any of them wins, in array order.
                var azureAccount = azureUsers?.FirstOrDefault(au =>
                    string.Equals(au.AzureObjectId, user.AzureObjectId, StringComparison.InvariantCultureIgnoreCase) ||
                    string.Equals(au.UserPrincipalName, user.UserPrincipalName, StringComparison.InvariantCultureIgnoreCase) ||
                    string.Equals(au.UserPrincipalName, user.PrimaryEmailAddress, StringComparison.InvariantCultureIgnoreCase));

                // Users without a matching Azure account are left untouched.
                if (azureAccount != null)
                {
                    // Restore Azure AD Object ID if missing
                    if (user.AzureObjectId != azureAccount.AzureObjectId)
                    {
                        user.AzureObjectId = azureAccount.AzureObjectId;
                        // Persists the new object id against the local account, keeping the
                        // database in line with the in-memory user.
                        UpdateExchangeAccountAzureObjectId(user.AccountId, user.AzureObjectId);
                    }

                    // Fix UPN mismatch
                    if (!string.Equals(user.UserPrincipalName, azureAccount.UserPrincipalName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Logged before any change, so the task log keeps both the old and the new
                        // UPN.
                        _taskManager.WriteWarning(
                            $"UPN mismatch detected for account {user.AccountId}: " +
                            $"local='{user.UserPrincipalName}', Azure AD='{azureAccount.UserPrincipalName}'");

                        // Update local AD
                        var org = _organizationController.Value.GetOrganization(itemId);
                        // If the organization is not found, the AD rename is skipped, but the
                        // database and in-memory updates below still run.
                        if (org != null)
                        {
                            // The AD UPN is set to the lower-cased Azure UPN. The same lower-cased
                            // form is written to the database and the user object below.
                            _organizationController.Value.GetOrganizationProxy(org.ServiceId)
                                .SetUserPrincipalName(org.OrganizationId, user.AccountName, azureAccount.UserPrincipalName.ToLower());
                            _taskManager.Write($"Updated AD UPN for account {user.AccountId} to '{azureAccount.UserPrincipalName.ToLower()}'");
                        }

                        // Update database
                        _dataProvider.UpdateExchangeAccountUserPrincipalName(user.AccountId, azureAccount.UserPrincipalName.ToLower());
                        // Keeps the caller's list consistent with the stored value after this
                        // method returns.
                        user.UserPrincipalName = azureAccount.UserPrincipalName.ToLower();
                        _taskManager.Write($"Updated database UPN for account {user.AccountId} to '{azureAccount.UserPrincipalName.ToLower()}'");
                    }
                }
            }
        }

        /// <summary>
        /// A matching object id decides equality at once. A local user that has an object id which
        /// does not match is never equal, even if the UPNs agree.
        /// </summary>
        private static bool IsLocalAndRemoteUsersEqual(OrganizationUser organizationUser, ExchangeAccount o365User)
        {
            if (organizationUser.AzureObjectId.EqualsCI(o365User.AzureObjectId))
            {
                return true;
            }

            // Falls back to UPN comparison only when the local user has no object id at all.
            if (!string.IsNullOrEmpty(organizationUser.AzureObjectId))
            {
                return false;
            }

            return organizationUser.UserPrincipalName.EqualsCI(o365User.UserPrincipalName.ToLower());
        }


        /// <summary>
        /// Merges three sources into a single SetUserGeneralSettings call. Name, address, job and
        /// main phone fields come from the O365 account, while local-only flags, extra phones,
        /// notes and compliance exclusions are kept from the database account. The two-factor
        /// provider comes from the Exchange account. The call's integer result is returned
        /// unchanged.
        /// </summary>
        private int SetAdUserAttributes(int itemId, int locationId, int serviceLevelId,
            int accountId, OrganizationUser o365Account, OrganizationUser dbAccount, ExchangeAccount account)
        {
            // Records the country being applied for each user in the task log.
            _taskManager.Write($"{o365Account.UserPrincipalName} Country='{o365Account.Country}'");

            // The manager is passed by account name, or an empty string when the database account
            // has none.
            return _organizationController.Value.SetUserGeneralSettings(
                itemId,
                accountId,
                o365Account.DisplayName,
                dbAccount.AlternateEmailAddress,
                string.Empty,
                false,
                dbAccount.Disabled,
                dbAccount.Locked,
                dbAccount.ExcludedFromIUReport,
                o365Account.FirstName,
                o365Account.Initials,
                o365Account.LastName,
                o365Account.Address,
                o365Account.City,
                o365Account.State,
                o365Account.Zip,
                o365Account.Country,
                o365Account.JobTitle,
                o365Account.Company,
                o365Account.Department,
                o365Account.Office,
                dbAccount.Manager != null ? dbAccount.Manager.AccountName : string.Empty,
                o365Account.BusinessPhone,
                o365Account.Fax,
                dbAccount.HomePhone,
                o365Account.MobilePhone,
                dbAccount.Extension1,
                dbAccount.DirectPhone,
                dbAccount.Extension2,
                dbAccount.Pager,
                dbAccount.WebPage,
                dbAccount.Notes,
                dbAccount.ExternalEmail,
                dbAccount.SubscriberNumber,
                serviceLevelId,
                dbAccount.IsVIP,
                dbAccount.UserMustChangePassword,
                dbAccount.PasswordNeverExpires,
                locationId,
                account.TwoFactorProvider,
                dbAccount.ExcludeFromMailchimpSync,
                dbAccount.DeviceProfileOverride,
                dbAccount.AutoRenewPassword,
                dbAccount.SavePasswordToVault,
                dbAccount.ExcludeFromUsersWithoutManagerReport,
                dbAccount.ExcludeFromMFACompliance,
                dbAccount.ExclusionReasonMFACompliance,
                dbAccount.ExclusionReasonMFAComplianceUpdatedBy,
                dbAccount.ExcludeFromMFAEnforcement,
                dbAccount.ExcludeFromBlockLegacyAuthentication,
                dbAccount.IgnoreOversizedMailboxCondition
                );
        }

        /// <summary>
        /// Marks the result failed and records one message both in InfoMessages and as a task
        /// error. The message combines the business error text for result.Value with the first
        /// error code, which is blank when ErrorCodes is empty.
        /// </summary>
        private void LogBusinessErrorMessages(ExchangeAccount account, IntResult result)
        {
            var errorMessage = $"User '{account.UserPrincipalName}'|Error code = {BusinessErrorCodes.ToText(result.Value)}. {result.ErrorCodes.FirstOrDefault()}";
            result.InfoMessages.Add(errorMessage);
            result.IsSuccess = false;
            _taskManager.WriteError(errorMessage);
        }

        /// <summary>
        /// The steps run in a fixed order: find the organization, check the domain quota, create
        /// the domain in the tenant, then store the returned domain info. An early return at any
        /// step leaves the database unchanged, and the using block closes the task on every path.
        /// </summary>
        public O365DomainInfoResult AddO365Domain(int itemId, int domainId)
        {
            var result = new O365DomainInfoResult { IsSuccess = true };

            using (_taskManager.StartTask(MicrosoftOnlineServices, "ADD_O365_DOMAIN"))
            {
                try
                {
                    var org = _organizationController.Value.GetOrganization(itemId);
                    if (org == null)
                    {
                        result.IsSuccess = false;
                        // A missing organization is reported with an empty error key, before any
                        // quota or tenant work.
                        result.AddError("", new NullReferenceException("Organization not found"));
                        return result;
                    }

                    // The quota is checked before anything is created in the tenant, so a full
                    // package never adds a domain. AddError marks the result failed, with the
                    // error attached.
                    if (_packageController.Value.GetPackageQuota(org.PackageId, "Mos.Office365Domains").QuotaExhausted)
                    {
                        // A null exception is passed, so only the message describes the failure.
                        result.AddError("Office 365 domains quota has been reached", null);
                        return result;
                    }

                    var domain = _organizationController.Value.GetOrganizationDomain(itemId, domainId);
                    var o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

                    // The provider's result replaces the one created above, so the caller sees the
                    // tenant's own success flag and errors. The service id is chosen from the
                    // organization's package.
                    result = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId), itemId).AddO365Domain(o365Settings, domain.DomainName);
                    // A failed tenant call returns without touching the stored domain settings.
                    if (!result.IsSuccess)
                    {
                        return result;
                    }

                    var info = result.Value;
                    // Stores the authentication type and status reported by the tenant for the new
                    // domain.
                    _dataProvider.UpdateDomainMosSettings(itemId, domain.DomainId, info.Authentication, info.Status);
                }
                catch (Exception ex)
                {
                    // Any exception in the steps above, including a missing domain record, becomes
                    // an error under this key and is written to the task log.
                    result.AddError("MICROSOFT_ONLINE_SERVICES_ADD_O365_DOMAIN", ex);
                    _taskManager.WriteError(ex);
                }

                return result;
            }
        }

        /// <summary>
        /// Saves the new domain type locally first, then synchronizes mailbox addresses only for
        /// the Federated type. The domain record is fetched before the organization check, but
        /// nothing is written until that check passes.
        /// </summary>
        public ResultObject ChangeO365DomainType(int itemId, int domainId, MosDomainTypes type)
        {
            var result = new ResultObject { IsSuccess = true };

            using (_taskManager.StartTask(MicrosoftOnlineServices, "CHANGE_O365_DOMAIN_TYPE"))
            {
                try
                {
                    var domain = _organizationController.Value.GetOrganizationDomain(itemId, domainId);
                    var org = _organizationController.Value.GetOrganization(itemId);

                    if (org == null)
                    {
                        result.IsSuccess = false;
                        result.AddError("", new NullReferenceException("Organization not found"));
                        return result;
                    }

                    // An already verified domain stays verified without a remote call. Otherwise
                    // the verified flag becomes the tenant's Status for the domain, or false when
                    // that lookup returns nothing.
                    _dataProvider.UpdateDomainMosSettings(itemId,
                        domain.DomainId,
                        type,
                        domain.MosIsVerified ? domain.MosIsVerified : (GetO365Domain(itemId, domainId)?.Status ?? false));

                    // Every type other than Federated stops after the database update.
                    if (type == MosDomainTypes.Federated)
                    {
                        // Read-only app permissions skip the synchronization and leave a warning
                        // instead of failing the whole operation.
                        if (!_organizationController.Value.GetOrganizationO365Settings(itemId).AppPermissionsReadOnly)
                        {
                            _office365SyncController.Value.SynchronizeMailboxEmailAddresses(itemId, 0, null);
                        }
                        else
                        {
                            _taskManager.WriteWarning($"Skipping mailbox email addresses synchronization for organization '{org.Name}' because app permissions are read-only.");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Failures after the database update are still reported, but the type change
                    // already saved stays in place.
                    result.AddError("MICROSOFT_ONLINE_SERVICES_CHANGE_O365_DOMAIN_TYPE", ex);
                    _taskManager.WriteError(ex);
                }

                return result;
            }
        }

        /// <summary>
        /// Removes the domain from the tenant, and clears its MOS settings locally only if that
        /// succeeds. On failure it returns the provider's result with dependency details added to
        /// ErrorCodes.
        /// </summary>
        public ResultObject RemoveO365Domain(int itemId, int domainId)
        {
            var result = new ResultObject { IsSuccess = true };

            using (_taskManager.StartTask(MicrosoftOnlineServices, "REMOVE_O365_DOMAIN"))
            {
                try
                {
                    var domain = _organizationController.Value.GetOrganizationDomain(itemId, domainId);

                    var org = _organizationController.Value.GetOrganization(itemId);
                    if (org == null)
                    {
                        result.IsSuccess = false;
                        result.AddError("", new NullReferenceException("Organization not found"));
                        return result;
                    }

                    var org365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                    // The provider is kept in a variable so the same instance can also be asked
                    // for dependencies if removal fails.
                    var provider = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId), itemId);
                    result = provider.RemoveO365Domain(org365Settings, domain.DomainName);

                    if (!result.IsSuccess)
                    {
                        // Fetch the dependency list and report it both in the task log
                        // and in ErrorCodes, so admins see it in the UI as well.
                        IList<O365DomainDependencyInfo> dependencies = null;
                        // A failure while fetching dependencies is contained here, so the method
                        // still returns the original removal failure with one extra error line.
                        try
                        {
                            dependencies = provider.GetO365DomainDependencies(org365Settings, domain.DomainName);
                        }
                        catch (Exception depEx)
                        {
                            _taskManager.WriteWarning("Failed to fetch domain dependencies: " + depEx.Message);
                            result.ErrorCodes.Add("Could not fetch dependencies for " + domain.DomainName + ": " + depEx.Message);
                        }

                        if (dependencies != null)
                        {
                            var sb = new global::System.Text.StringBuilder();
                            // The log is a numbered list, one block per dependency. For two
                            // dependencies it reads "Found 2 dependencies…", then entries starting
                            // "1." and "2.", each with display name, email or UPN, and id.
                            sb.AppendLine($"Found {dependencies.Count} dependencies for domain {domain.DomainName}:");
                            sb.AppendLine();

                            int i = 1;
                            foreach (var dep in dependencies)
                            {
                                sb.AppendLine($"{i}. {dep.Type}:");
                                sb.AppendLine($"   {dep.DisplayName} ({dep.EmailOrUpn})");
                                sb.AppendLine($"   Id: {dep.Id}");
                                sb.AppendLine();
                                i++;
                            }

                            var dependencyLog = sb.ToString();
                            _taskManager.Write(dependencyLog);

                            // An empty list means the tenant refused removal without naming a
                            // blocker, so the error suggests a retry instead of listing anything.
                            if (dependencies.Count == 0)
                            {
                                result.ErrorCodes.Add(
                                    "Microsoft Graph reports no remaining references for " +
                                    domain.DomainName +
                                    ". The domain may still be in a transient state — wait a " +
                                    "few minutes and retry, or remove it from the M365 admin " +
                                    "centre directly.");
                            }
                            else
                            {
                                // One summary line followed by one line per blocking reference, so
                                // ErrorCodes holds the count plus one entries.
                                result.ErrorCodes.Add(
                                    $"{domain.DomainName} still has {dependencies.Count} " +
                                    $"reference(s) blocking deletion:");
                                foreach (var dep in dependencies)
                                {
                                    result.ErrorCodes.Add(
                                        $"  - {dep.Type}: {dep.DisplayName} " +
                                        $"({dep.EmailOrUpn}) [Id: {dep.Id}]");
                                }
                            }
                        }

                        // Returns before the database update, so a domain that could not be
                        // removed keeps its stored MOS settings.
                        return result;
                    }

                    // After a successful removal, the type is reset to its default value and the
                    // verified flag to false.
                    _dataProvider.UpdateDomainMosSettings(itemId, domain.DomainId, default, false);
                }
                catch (Exception ex)
                {
                    // Exceptions, including a missing domain record, end up here without any
                    // database change.
                    result.AddError("MICROSOFT_ONLINE_SERVICES_REMOVE_O365_DOMAIN", ex);
                    _taskManager.WriteError(ex);
                }

                return result;
            }
        }
    }
}
