/*
 * Manages Microsoft 365 users, password policy and group membership for a hosted organization, and
 * answers a few partner and tenant checks. Most operations follow the same path: resolve the
 * organization from the item id, read its O365 settings, choose a proxy through
 * GetMosServiceId(org.PackageId) and call the matching proxy method. Failures are recorded in the
 * returned result and written to the task log instead of being thrown. Overloads that take a group
 * name resolve the account and pass its id to the id-based overload. SyncGroupWithO365 also
 * enforces the group allocation for unlinked groups and stores the Entra object id that the proxy
 * returns.
 */
using System.Diagnostics.CodeAnalysis;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using TalleRex.Core.Server.Client;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Base;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Azure;
using TalleRex.EnterpriseServer.Code.ExchangeOnline;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.EnterpriseServer.Base.Common;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
    {
        #region Resources

        /// <summary>
        /// The proxy builds the returned result. The IntResult created here only reaches the caller
        /// when the organization is missing or when the proxy call throws.
        /// </summary>
        public CreateUserInAADResult CreateUserInAAD(int itemId, string userPrincipalName, bool passwordNeverExpired)
        {
            // The result starts as successful, so each early-exit path must set IsSuccess to false
            // itself.
            IntResult result = new() { IsSuccess = true };
            using (_taskManager.StartTask(MicrosoftOnlineServices, "CREATE_USER_IN_AAD"))
            {
                CreateUserInAADResult createUserInAadResult = new()
                {
                    Result = result
                };
                try
                {
                    Organization org = _organizationController.Value.GetOrganization(itemId, false);
                    if (org == null)
                    {
                        createUserInAadResult.Result.IsSuccess = false;
                        // A missing organization is reported with an empty error code and a
                        // NullReferenceException that carries the message. No task error is
                        // written for it.
                        createUserInAadResult.Result.AddError("", new NullReferenceException("Organization not found"));
                        return createUserInAadResult;
                    }

                    // Only the first organization location is used. With no locations, the country
                    // sent to the proxy is null.
                    OrganizationLocation location = _organizationController.Value.GetOrganizationLocations(itemId).FirstOrDefault();
                    OrganizationO365Settings o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

                    // This replaces the wrapper object. Any exception after this point adds its
                    // error to the proxy's result object, not to the original one.
                    createUserInAadResult = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId), itemId)
                    .CreateUserInAAD(o365Settings, userPrincipalName, location?.Country, passwordNeverExpired);

                    if (!createUserInAadResult.Result.IsSuccess)
                    {
                        // Because the seed is an empty string, the joined text starts with a
                        // separator. For example, codes ["A", "B"] are logged as ", A, B".
                        _taskManager.WriteError(createUserInAadResult.Result.ErrorCodes.Aggregate("", (s, s1) => s + ", " + s1) ?? "");
                    }

                    return createUserInAadResult;
                }
                catch (Exception ex)
                {
                    // The exception is not rethrown. It is recorded under this code and logged,
                    // and the method returns normally.
                    createUserInAadResult.Result.AddError("MOS_CREATE_USER_IN_AAD", ex);
                    _taskManager.WriteError(ex);
                }

                return createUserInAadResult;
            }
        }

        /// <summary>
        /// Changes the user principal name in Office 365.
        /// </summary>
        public ResultObject SetO365UserPrincipalName(int itemId, OrganizationUser user, string newUserPrincipalName)
        {
            // This result is only returned as-is when the organization is missing or an exception
            // is caught. Otherwise the proxy's result replaces it.
            ResultObject result = new() { IsSuccess = true };

            using (_taskManager.StartTask(MicrosoftOnlineServices, "SET_O365_USER_PRINCIPAL_NAME"))
            {
                try
                {
                    Organization org = _organizationController.Value.GetOrganization(itemId);
                    if (org == null)
                    {
                        result.IsSuccess = false;
                        result.AddError("", new NullReferenceException("Organization not found"));
                        return result;
                    }
                    OrganizationO365Settings o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

                    result = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId), itemId)
       .SetO365UserPrincipalName(user, newUserPrincipalName.ToLower(), o365Settings);

                    return result;
                }
                catch (Exception ex)
                {
                    result.AddError("MICROSOFT_ONLINE_SERVICES_SET_O365_USER_PRINCIPAL_NAME", ex);
                    _taskManager.WriteError(ex);
                }

                return result;
            }
        }
        /// <summary>
        /// Returns the app usage rows for the organization's tenant. When the tenant is unknown the
        /// result is an empty list, and after any other failure it is whatever list had been
        /// assigned so far.
        /// </summary>
        public List<M365AppUserDetail> GetM365AppUsage(int itemId)
        {
            List<M365AppUserDetail> appUsage = [];
            try
            {
                // Inside the task, a missing organization is reported by throwing, which reaches
                // the outer catch and is logged as an error.
                _taskManager.RunActionInsideTask(MicrosoftOnlineServices, "Get_M365_App_Usage", () =>
                {
                    if (_organizationController.Value.GetOrganization(itemId) == null)
                    {
                        throw new NullReferenceException("Organization not found");
                    }

                    MicrosoftOnlineServicesProxy mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out OrganizationO365Settings o365Settings, itemId);
                    // The tenant GUID is formatted in hyphenated "D" form, or left null when no
                    // tenant is set. It is used only in warning text.
                    string tenantId = o365Settings.TenantId?.ToString("D");

                    // Counts invocations of the lambda below, so the first failing call logs
                    // "FailAttempt 1".
                    int attempt = 0;
                    Utils.RepeatingRunAttemptsWithExponentialBackoff(5, 20000, onFail: () =>
                    {
                        attempt++;
                        try
                        {
                            // appUsage is replaced only when a call succeeds, so a failed attempt
                            // leaves the previous value in place.
                            appUsage = [.. mos.GetM365AppUsages(o365Settings)];
                        }
                        catch (BusinessErrorException busEx)
                        {
                            // Throttling is found by matching an error code to the text "429".
                            // Only that case is rethrown unchanged, as a BusinessErrorException.
                            if (busEx.Errors.Any(error => error.Code == ((int)HttpStatusCode.TooManyRequests).ToString()))
                            {
                                _taskManager.WriteWarning($"ServiceThrottleThresholdExceeded. FailAttempt {attempt}");
                                throw;
                            }
                            else
                            {
                                // Other business errors are rethrown as
                                // OperationCanceledException. The retry helper's handling of the
                                // two exception types decides which ones lead to another attempt.
                                throw new OperationCanceledException(busEx.Message, busEx);
                            }
                        }
                    });

                    // This runs once, after the retry helper returns, on the last list that was
                    // assigned.
                    WarnIfM365AppUsageUnusable(appUsage, itemId, tenantId, o365Settings);
                }, false);
            }
            catch (Exception ex)
            {
                // The message is matched with a case-insensitive, current-culture comparison. An
                // unknown tenant gives a warning and an empty list instead of an error entry.
                if (ex.Message.Contains("UnknownTenantId", StringComparison.CurrentCultureIgnoreCase))
                {
                    _taskManager.WriteWarning($"UnknownTenantId. Message:'{ex.Message}'.");
                    return [];
                }
                _taskManager.WriteError(ex);
            }
            return appUsage;
        }

        /// <summary>
        /// Warns when the Microsoft 365 app usage report returned no rows, or only rows whose user names
        /// are concealed by the tenant's report settings, so no row can be matched to an account.
        /// </summary>
        private void WarnIfM365AppUsageUnusable(List<M365AppUserDetail> result, int itemId, string tenantId, OrganizationO365Settings o365Settings)
        {
            // A null or empty report gives one warning and ends here, so the concealment check
            // below never sees an empty list.
            if (result == null || result.Count == 0)
            {
                _taskManager.WriteWarning(
                    $"Get_M365_App_Usage returned no rows for org item {itemId} (tenant {tenantId}). " +
                    "The M365 App Usage report column will be blank for every user.");
                return;
            }

            //A readable user principal name carries an '@'.
            if (result.Any(detail => detail.UserPrincipalName?.Contains('@') == true))
            {
                // One readable row is enough to skip the warning. For example, 40 rows where only
                // one contains "@" produce no warning.
                return;
            }

            // The extra advice is added only when settings exist and the tenant application is
            // read-only. Null settings give no advice.
            string replaceAdvice = o365Settings != null && o365Settings.AppPermissionsReadOnly
                ? " The tenant application is read-only, so TalleRex cannot clear this setting itself."
                : string.Empty;

            _taskManager.WriteWarning(
                $"Get_M365_App_Usage returned {result.Count} concealed rows for org item {itemId} " +
                $"(tenant {tenantId}) — Microsoft returned hashed user names, so no row can be matched " +
                $"to an account and the M365 App Usage column will be blank. Ask the customer to clear " +
                $"Microsoft 365 admin center > Settings > Org settings > Services > Reports > " +
                $"'Conceal user, group, and site names in all reports'.{replaceAdvice}");
        }

        /// <summary>
        /// True if any application is defined in MSOL
        /// </summary>
        public bool IsMsolServiceConfigured()
        {
            // A default service id of 0 means no service is configured, which is the same test
            // VerifyRefreshToken uses.
            return _microsoftOnlineServiceUtils.Value.GetDefaultMsolServiceId() != 0;
        }

        /// <summary>
        /// Check via a proxy that we are logged into Azure
        /// </summary>
        public bool VerifyRefreshToken()
        {
            // With no default service there is nothing to verify, so false is returned without
            // creating a proxy.
            int msolServiceId = _microsoftOnlineServiceUtils.Value.GetDefaultMsolServiceId();

            if (msolServiceId == 0)
            {
                return false;
            }

            // Item id 0 is passed because the check belongs to the default service, not to an
            // organization.
            MicrosoftOnlineServicesProxy mos = GetMicrosoftOnlineServices(msolServiceId, 0);
            bool result = false;
            // Up to three attempts go through the helper. The lambda returns the verification
            // outcome to it, and result keeps the value from the last call the helper made.
            Utils.RepeatingRunAttempts(3, TenantSignInMaxPageSize, () =>
            {
                result = mos.VerifyRefreshToken();
                return result;
            });
            return result;
        }

        public PartnerBillingProfile GetPartnerBillingProfile(int packageId)
        {
            // Indirect partners get an empty profile and no proxy is created.
            if (IsIndirectPartner())
                return new PartnerBillingProfile();

            // Proxy creation is outside the try, so its exceptions reach the caller. Exceptions
            // from the call below are turned into an empty profile.
            MicrosoftOnlineServicesProxy mos = GetMicrosoftOnlineServices(GetMosServiceId(packageId), 0);
            try
            {
                return mos.GetPartnerBillingProfile();
            }
            catch (Exception)
            {
                return new PartnerBillingProfile();
            }
        }

        public bool IsIndirectPartner()
        {
            // The answer depends on the Azure policy parameters of the current effective user, not
            // on any package or organization.
            return AzurePolicyParameters.Inst(_securityContext.User.EffectiveUserId, _userController.Value).PartnerType == CloudSolutionPartnerType.InDirect;
        }

        public PartnerBillingProfile GetPartnerBillingProfileFromServiceSettings(int packageId)
        {
            UserSettings settings = _microsoftOnlineServiceUtils.Value.GetAzurePolicySettings(packageId);
            // With no policy settings, an empty profile is returned. Otherwise currency and
            // country come from the "MsolAzureCurrency" and "MsolAzureRegion" settings.
            return settings == null
                ? new PartnerBillingProfile()
                : new PartnerBillingProfile { BillingCurrency = settings["MsolAzureCurrency"], Country = settings["MsolAzureRegion"] };
        }

        public bool O365UserHasMailbox(int itemId, string userPrincipalName)
        {
            try
            {
                // Any exception during the lookup counts as "no mailbox", so callers cannot tell a
                // failed lookup from a missing one.
                return _exchangeOnlineController.Value.GetExchangeOnlineMailbox(itemId, userPrincipalName) != null;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// This method is applied from ES to the whole Organization
        /// </summary>
        public ResultObject SetO365PasswordPolicy(int itemId, OrganizationPasswordSettings pswSettings)
        {
            // The overall result is changed only by a missing organization or a caught exception.
            // Per-user and per-domain failures are only logged.
            ResultObject result = new() { IsSuccess = true };

            using (_taskManager.StartTask(MicrosoftOnlineServices, "SET_O365_PASSWORD_POLICY"))
            {
                try
                {
                    Organization org = _organizationController.Value.GetOrganization(itemId);
                    if (org == null)
                    {
                        result.IsSuccess = false;
                        result.AddError("", new NullReferenceException("Organization not found"));
                        return result;
                    }

                    MicrosoftOnlineServicesProxy mos = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId), itemId);

                    OrganizationO365Settings o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

                    // Pass 1: set the never-expire flag on each O365 user. Pass 2 below applies
                    // the policy to each O365 domain.
                    List<OrganizationUser> o365Users = _organizationController.Value.GetOrganizationO365Users(itemId);
                    foreach (OrganizationUser o365User in o365Users)
                    {
                        // General tenant admins are skipped, so their password expiry is never
                        // changed by this sync.
                        if (!IsGeneralTenantAdmin(o365User.UserPrincipalName))
                        {
                            // A user that can no longer be updated, for example one removed in Microsoft 365,
                            // is reported as a warning instead of failing the whole policy sync.
                            ResultObject userResult = mos.SetO365UserPasswordNeverExpire(o365User.UserPrincipalName, o365Settings,
                                pswSettings.MaxPasswordAge == 0);
                            // A maximum password age of 0 sends true, which marks the user's
                            // password as never expiring. Any other age sends false.
                            if (!userResult.IsSuccess)
                            {
                                _taskManager.WriteWarning(
                                    $"Unable to set password policy for user '{o365User.UserPrincipalName}': " +
                                    $"{string.Join("; ", userResult.ErrorCodes)}. The user may no longer exist in Microsoft 365.");
                            }
                        }
                    }

                    List<OrganizationDomainName> o365Domains = _organizationController.Value.GetOrganizationO365Domains(itemId);
                    foreach (OrganizationDomainName o365Domain in o365Domains)
                    {
                        _taskManager.WriteParameter("o365Domain.DomainName", o365Domain.DomainName);
                        // Each domain is sent the full policy. A failure on one domain does not
                        // stop the loop.
                        ResultObject domainResult =
                            mos.SetO365PasswordPolicy(o365Domain.DomainName, o365Settings, pswSettings);
                        if (!domainResult.IsSuccess)
                        {
                            // Domain failures are logged as task errors, joined with a leading
                            // separator, for example "; A; B". The returned result stays
                            // successful.
                            _taskManager.WriteError(domainResult.ErrorCodes.Aggregate("", (s, s1) => s + "; " + s1));
                        }
                    }

                    return result;
                }
                catch (Exception ex)
                {
                    result.AddError("MICROSOFT_ONLINE_SERVICES_SET_O365_PASSWORD_POLICY", ex);
                    _taskManager.WriteError(ex);
                }

                return result;
            }
        }


        /// <summary>
        /// Remove user from Office 365 group. Accounts are searched by account name
        /// </summary>
        public ResultObject RemoveUserFromGroup(int itemId, string groupAccountName, int accountId)
        {
            // The group is looked up by account name. Only an account flagged as O365 is passed on
            // to the id-based overload.
            OrganizationUser group = _organizationController.Value.GetAccountByAccountName(itemId, groupAccountName);

            if (group is { IsO365Account: true })
            {
                return RemoveUserFromGroup(itemId, group.AccountId, accountId);

            }

            // The result for a missing or non-O365 group uses the message as its error code and
            // has no exception attached.
            ResultObject result = new();
            result.AddError("Group is not o365 group", null);
            return result;
        }

        /// <summary>
        /// Remove user from Office 365 group
        /// </summary>
        public ResultObject RemoveUserFromGroup(int itemId, int groupAccountId, int accountId)
        {
            // The group and account below are passed to the proxy without null checks. This is why
            // the warning text uses null-conditional access.
            ResultObject result = new() { IsSuccess = true };

            using (_taskManager.StartTask(MicrosoftOnlineServices, "REMOVE_USER_FROM_GROUP"))
            {
                try
                {
                    Organization org = _organizationController.Value.GetOrganization(itemId);
                    if (org == null)
                    {
                        result.IsSuccess = false;
                        result.AddError("", new NullReferenceException("Organization not found"));
                        return result;
                    }

                    OrganizationSecurityGroup group = _organizationController.Value.GetSecurityGroupGeneralSettings(itemId, groupAccountId, false);
                    ExchangeAccount account = _exchangeServerController.Value.GetAccount(itemId, accountId, false);
                    OrganizationO365Settings o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

                    MicrosoftOnlineServicesProxy mos = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId), itemId);
                    // The inner try handles only permission denials, which become a warning. Every
                    // other exception goes to the outer catch and is logged as an error. Both
                    // paths add the same error code.
                    try
                    {
                        mos.RemoveUserFromO365Group(o365Settings, group, account);
                    }
                    catch (Exception ex) when (IsInsufficientPrivileges(ex))
                    {
                        // Insufficient privileges are an expected tenant condition, so they are logged as a warning.
                        result.AddError("MICROSOFT_ONLINE_SERVICES_REMOVE_USER_FROM_GROUP", ex);
                        _taskManager.WriteWarning(ex,
                            $"'{account?.DisplayName}' was not removed from the Microsoft 365 group '{group?.DisplayName}' " +
                            "(insufficient privileges). Check whether the group has dynamic membership, is role-assignable " +
                            "or is synced from an on-premises directory, and remove the member there.");
                    }
                    return result;
                }
                catch (Exception ex)
                {
                    result.AddError("MICROSOFT_ONLINE_SERVICES_REMOVE_USER_FROM_GROUP", ex);
                    _taskManager.WriteError(ex);
                }

                return result;
            }
        }

        /// <summary>
        /// Walks the exception and its InnerException chain. At each level it looks,
        /// case-insensitively, for either denial phrase in the message.
        /// </summary>
        internal static bool IsInsufficientPrivileges(Exception ex)
        {
            for (Exception current = ex; current != null; current = current.InnerException)
            {
                if (current.Message?.IndexOf("Insufficient privileges", StringComparison.OrdinalIgnoreCase) >= 0
                    || current.Message?.IndexOf("Authorization_RequestDenied", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return true;
                }

                // InnerException on an AggregateException exposes only its first inner exception,
                // so every inner exception is checked recursively. For example, a second inner
                // exception saying "Authorization_RequestDenied" still returns true.
                if (current is AggregateException aggregate && aggregate.InnerExceptions.Any(IsInsufficientPrivileges))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Add user to Office 365 group. Accounts are searched by account name
        /// </summary>
        public ResultObject AddUserToGroup(int itemId, string groupAccountName, int accountId)
        {
            // Same name-to-id resolution as the removal overload, with the same error result for a
            // missing or non-O365 group.
            OrganizationUser group = _organizationController.Value.GetAccountByAccountName(itemId, groupAccountName);

            if (group is { IsO365Account: true })
            {
                return AddUserToGroup(itemId, group.AccountId, accountId);

            }

            ResultObject result = new();
            result.AddError("Group is not o365 group", null);
            return result;
        }

        /// <summary>
        /// Add user to Office 365 group
        /// </summary>
        public ResultObject AddUserToGroup(int itemId, int groupAccountId, int accountId)
        {
            // Unlike removal, any proxy exception here, including a permission denial, is recorded
            // as an error.
            ResultObject result = new() { IsSuccess = true };

            using (_taskManager.StartTask(MicrosoftOnlineServices, "ADD_USER_TO_GROUP"))
            {
                try
                {
                    Organization org = _organizationController.Value.GetOrganization(itemId);
                    if (org == null)
                    {
                        result.IsSuccess = false;
                        result.AddError("", new NullReferenceException("Organization not found"));
                        return result;
                    }

                    OrganizationSecurityGroup group = _organizationController.Value.GetSecurityGroupGeneralSettings(itemId, groupAccountId, false);
                    ExchangeAccount account = _exchangeServerController.Value.GetAccount(itemId, accountId, false);
                    OrganizationO365Settings o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);


                    MicrosoftOnlineServicesProxy mos = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId), itemId);
                    mos.AddUserToO365Group(o365Settings, group, account);

                    return result;
                }
                catch (Exception ex)
                {
                    result.AddError("MICROSOFT_ONLINE_SERVICES_ADD_USER_TO_GROUP", ex);
                    _taskManager.WriteError(ex);
                }

                return result;
            }
        }

        /// <summary>
        /// The most of the parameters are optional. It can be used for online check (onlyChecking) in order to find
        /// the group member count
        /// </summary>
        public ResultObject SyncGroupWithO365(int itemId, int accountId, List<ExchangeAccount> usersToDelete, ExchangeAccount[] guestUsers, bool onlyChecking = false,
            string[] memberAccountIdentitiesOverride = null)
        {
            // Each early return below except the group-limit case returns this successful result.
            ResultObject result = new() { IsSuccess = true };
            using (_taskManager.StartTask(MicrosoftOnlineServices, "SYNC_GROUP_WITH_O365"))
            {
                try
                {
                    // A non-positive account id means there is no group to sync, so this returns
                    // success without doing anything.
                    if (accountId <= 0) return result;
                    Organization org = _organizationController.Value.GetOrganization(itemId);
                    if (org == null)
                    {
                        result.IsSuccess = false;
                        result.AddError("", new NullReferenceException("Organization not found"));
                        return result;
                    }
                    OrganizationSecurityGroup group = _organizationController.Value.GetSecurityGroupGeneralSettings(itemId, accountId, false, false);
                    // The group allocation is checked only for groups not yet linked to an Entra
                    // object, because only those can create a new cloud group.
                    if (string.IsNullOrEmpty(group.AzureObjectId))
                    {
                        OrganizationStatisticsSelectively orgStatistics = _organizationController.Value.OrganizationStatisticsSelectively(itemId, getO365BasicInfo: true);
                        // The check is skipped when the allocation is -1 or lower. With 10
                        // allocated and 10 existing, a new error result carrying only the limit
                        // code is returned.
                        if (orgStatistics.AllocatedO365Groups > -1 && orgStatistics.O365Groups >= orgStatistics.AllocatedO365Groups)
                        {
                            return new ResultObject { IsSuccess = false, ErrorCodes = [BusinessErrorCodes.ERROR_ORGANIZATION_O365_GROUP_LIMIT.ToString(CultureInfo.InvariantCulture)] };
                        }
                    }
                    // Resolve the membership from the override when one is supplied, otherwise use the group's members.
                    ExchangeAccount[] members = memberAccountIdentitiesOverride != null
                        ? memberAccountIdentitiesOverride.Where(n => !string.IsNullOrEmpty(n))
                            .Select(n => _exchangeServerController.Value.GetExchangeAccountByUpn(itemId, n))
                            .Where(a => a != null).ToArray()
                        : group.MembersAccounts;

                    // Only members flagged as O365 accounts take part in the sync. Override names
                    // that resolve to no account were already dropped.
                    ExchangeAccount[] o365Accounts = members.Where(x => x.IsO365Account).ToArray();

                    _taskManager.WriteParameter("o365Accounts", JsonConvert.SerializeObject(o365Accounts.Select(x => x.AccountName).ToArray()));
                    _taskManager.WriteParameter("membersSource", memberAccountIdentitiesOverride != null ? "override" : "ad");
                    OrganizationO365Settings o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

                    int mosId = GetMosServiceId(org.PackageId);
                    // Without a service id or a tenant id, the method returns success and nothing
                    // is synced or stored.
                    if (mosId == 0 || o365Settings is not { TenantId: not null })
                    {
                        return result;
                    }
                    try
                    {
                        // Guests are fetched only when the caller passed null, so an empty array
                        // from the caller is used as it is.
                        guestUsers ??= GetGuestUsersMembers(org, group);
                    }
                    catch (Exception ex) when (ex.Message.Contains("does not exist", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // A remote group that no longer exists leaves the guest list empty, and
                        // the orphaned link is logged as a warning instead of failing the sync.
                        guestUsers ??= [];
                        _taskManager.WriteWarning(
                            $"{Environment.NewLine}" +
                            $"Orphaned Group detected: Local group ‘{group.DisplayName}’ is linked to an AAD Group that no longer exists.");
                    }

                    // Each guest is flagged as an O365 account before being merged with the
                    // members sent to the proxy.
                    guestUsers.ForEach(g => g.IsO365Account = true);

                    AddObjectIdForGuestUsers(itemId, guestUsers);

                    // A null delete list becomes an empty array. onlyChecking is passed through,
                    // so the proxy receives the same checking flag.
                    SyncGroupWithO365Result syncGroupWithO365Result = GetMicrosoftOnlineServices(mosId, itemId)
                        .SyncGroupWithO365(o365Settings, group, o365Accounts.Union(guestUsers).ToArray(),
                            (usersToDelete ?? []).ToArray(),
                            false, onlyChecking);

                    result.InfoMessages.AddRange(syncGroupWithO365Result.ResultMessages);
                    _taskManager.WriteParameter("syncInfo", JsonConvert.SerializeObject(syncGroupWithO365Result));
                    // Both settings updates run in checking mode as well as in full mode. The O365
                    // status flag is set to whether the proxy returned no object id.
                    _dataProvider.UpdateMosExchangeAccountSettings(itemId, accountId, true);
                    _dataProvider.UpdateExchangeAccountO365Status(accountId, syncGroupWithO365Result.AzureObjectId == null);


                    //We don't save the result if this function has been called just to calculate the group member count and no changes
                    //have been done with the group.
                    if (onlyChecking)
                    {
                        // A group not yet linked to an Entra object gets its mapping now, so the next run does not create a duplicate group.
                        if (string.IsNullOrEmpty(group.AzureObjectId) && !string.IsNullOrEmpty(syncGroupWithO365Result.AzureObjectId))
                        {
                            // Only a missing mapping is filled in. In checking mode an existing
                            // stored id is never replaced.
                            _dataProvider.UpdateExchangeAccountAzureObjectId(accountId, syncGroupWithO365Result.AzureObjectId);
                        }
                        return result;
                    }

                    // Both branches store the proxy's id, so after a full sync the stored id
                    // matches the returned one, even when the returned id is null.
                    if (group.AzureObjectId != syncGroupWithO365Result.AzureObjectId)
                    {
                        if (string.IsNullOrEmpty(group.AzureObjectId))
                        {
                            _dataProvider.UpdateExchangeAccountAzureObjectId(accountId, syncGroupWithO365Result.AzureObjectId);
                        }
                        else
                        {
                            _dataProvider.UpdateExchangeAccountAzureObjectId(accountId, syncGroupWithO365Result.AzureObjectId);
                        }
                    }

                    return result;
                }
                catch (Exception ex)
                {
                    // Exceptions, including a null group from the settings lookup, are recorded
                    // under this code and logged, and the result is returned.
                    result.AddError("MICROSOFT_ONLINE_SERVICES_SYNC_GROUP_WITH_O365", ex);
                    _taskManager.WriteError(ex);
                }
                return result;
            }
        }
        #endregion

    }
}
