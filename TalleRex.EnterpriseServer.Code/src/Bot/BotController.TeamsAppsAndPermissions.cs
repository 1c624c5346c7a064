/*
 * Provisions the bot's Teams app across an organization's users and answers bot queries about a
 * caller's permissions, device user, service level, customers and RDS collections. The Teams
 * methods follow one sequence: start a logged task, load the organization and the bot policy from
 * its owner's user settings, require a manifest id and version, resolve the online-services proxy
 * for the organization's package, then check the app's installation status in the tenant and act
 * for one user or many. The bulk variants fan out per-user calls, keep at most five in flight with
 * a semaphore, and wait for all of them. The query methods check LacksAccessToOrganization before
 * returning data, and those wrapped in try/catch log errors through the task manager and then
 * rethrow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Bot;
using TalleRex.EnterpriseServer.Base.Bot.CynedexAuth;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.RemoteDesktopServices;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Teams;
using TalleRex.Providers.Base.RemoteDesktopServices;
using System.Text.Json;
using TalleRex.Providers.Base.ResultObjects;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.Bot
{
    public partial class BotController : IBotController
    {
        /// <summary>
        /// Installs the Teams app for every organization user that has an Azure object id. The
        /// policy checks sit outside the try, so a missing policy, manifest id or manifest version
        /// reaches the caller as InvalidOperationException. Anything that fails after the service
        /// proxy is resolved is only logged, and the method then completes normally.
        /// </summary>
        public async Task AddTeamsAppForOrganizationUsers(int itemId)
        {

            using var runningTask = _taskManager.StartTask("BOT", "AddTeamsAppForOrganizationUsers", itemId);

            var organization = _organizationController.GetOrganization(itemId);

            var organizationO365Settings = _organizationController.GetOrganizationO365Settings(itemId);

            var userSettings = _userController.GetUserSettings(organization.UserId, UserSettings.BOT_POLICY);

            if (userSettings == null)
            {
                _taskManager.Write("Bot Policy Settings: Not Found.");
                throw new InvalidOperationException("Please enable Settings -> Policies -> Bot policy");
            }

            var teamsAppManifestId = userSettings[UserSettings.BOT_POLICY_APP_MANIFEST_ID];

            if (string.IsNullOrWhiteSpace(teamsAppManifestId))
            {
                _taskManager.Write("Get Manifest Id: Not Found.");
                throw new InvalidOperationException("Please put Manifest Id Settings -> Policies -> Bot policy");
            }

            var manifestVersion = userSettings[UserSettings.BOT_POLICY_APP_MANIFEST_VERSION];

            if (string.IsNullOrWhiteSpace(manifestVersion))
            {
                _taskManager.Write("Get Manifest Version: Not Found.");
                throw new InvalidOperationException("Please upload Manifest file -> Policies -> Bot policy");
            }

            var serviceId = _microsoftOnlineServicesController.GetMosServiceId(organization.PackageId);

            var mos = _microsoftOnlineServicesController.GetMicrosoftOnlineServices(serviceId, itemId);

            try
            {

                // TenantId is nullable: the "D" format gives the hyphenated 8-4-4-4-12 form, and a
                // missing tenant becomes null, which is passed on to every service call.
                var tenantId = organizationO365Settings.TenantId?.ToString("D");

                // The status carries both IsInstalled and the InternalAppId that each per-user
                // installation below uses.
                var teamsAppInstalationStatus = await mos.GetTeamsAppInstallationStatusAsync(tenantId, teamsAppManifestId);

                // Application permissions are granted only when the app is already installed in
                // the tenant. The user loop below runs either way.
                if (teamsAppInstalationStatus.IsInstalled)
                {
                    var teamsAppPermisionResult = await mos.AddOrUpdateTeamsAppApplicationPermisionForOrganizationAsync(tenantId, teamsAppManifestId);
                    // A null result is treated as nothing to report. Only an explicit failure is
                    // logged, with its error codes joined by commas.
                    if (teamsAppPermisionResult is not null && !teamsAppPermisionResult.IsSuccess)
                    {
                        _taskManager.WriteError($"Failed to add application permissions for tenant {tenantId}. " +
                                                    $"Message:'{(teamsAppPermisionResult.ErrorCodes is null ? string.Empty : string.Join(",", teamsAppPermisionResult.ErrorCodes))}'");
                    }
                }

                    var arrUsers = await _organizationController.GetOrganizationAllUsers(itemId);



                // At most five per-user calls run at once. WaitAsync happens in the loop before
                // Task.Run, so the loop itself pauses: with 12 users, the first five start and the
                // sixth waits until one of them releases.
                var semaphore = new SemaphoreSlim(5, 5);
                var tasks = new List<Task>();

                foreach (var user in arrUsers)
                {
                    // Users without an Azure object id are logged and skipped before a semaphore
                    // slot is taken, so they use no concurrency.
                    if (string.IsNullOrWhiteSpace(user.AzureObjectId))
                    {
                        _taskManager.Write($"Skiping Teams App Instalation: AzureobjectId for user {user.FirstName} {user.LastName} is null Skiping.");
                        continue;
                    }

                    // The slot taken here is returned in the lambda's finally. Without that
                    // release, five failed calls would leave the loop waiting forever.
                    await semaphore.WaitAsync();

                    // Start task
                    tasks.Add(Task.Run(async () =>
                    {
                        try
                        {
                            // The lambda captures the foreach variable, which is a fresh variable
                            // on each iteration, so each task works on its own user.
                            var installationResult = await mos.AddTeamsAppForUserAsync(tenantId, user.AzureObjectId, teamsAppInstalationStatus.InternalAppId);

                            if (installationResult is not null)
                            {
                                if (installationResult.IsSuccess)
                                {
                                    _taskManager.Write($"Installed for tenant {tenantId}.");
                                }
                                else
                                {
                                    _taskManager.WriteError($"Failed to install app for tenant {tenantId}, User {user.AzureObjectId}. " +
                                                                $"Message:'{(installationResult.ErrorCodes is null ? string.Empty : string.Join(",", installationResult.ErrorCodes))}'");
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Per-user exceptions are logged and swallowed here, so one failing
                            // user never faults the Task.WhenAll below.
                            _taskManager.WriteError(ex, $"Failed to install app for tenant {tenantId}, User {user.AzureObjectId}.");
                        }
                        finally
                        {
                            // Release so next task can start
                            semaphore.Release();
                        }
                    }));

                }

                // Waits until every started installation has finished. The outer catch only logs,
                // so callers see success even when the listing or status call failed.
                await Task.WhenAll(tasks);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }
        }

        /// <summary>
        /// Grants or updates the app's consent for every organization user that has an Azure object
        /// id. The setup and the semaphore fan-out are the same as in
        /// AddTeamsAppForOrganizationUsers. Here the installation status is fetched with the
        /// synchronous call, and each user call passes the manifest id rather than the internal app
        /// id.
        /// </summary>
        public async Task AddOrUpdateTeamsAppConsentForOrganizationUsers(int itemId)
        {
            using var runningTask = _taskManager.StartTask("BOT", "AddOrUpdateTeamsAppConsentForOrganizationUsers", itemId);

            var organization = _organizationController.GetOrganization(itemId);

            var organizationO365Settings = _organizationController.GetOrganizationO365Settings(itemId);

            var userSettings = _userController.GetUserSettings(organization.UserId, UserSettings.BOT_POLICY);

            if (userSettings == null)
            {
                _taskManager.Write("Bot Policy Settings: Not Found.");
                throw new InvalidOperationException("Please enable Settings -> Policies -> Bot policy");
            }

            var teamsAppManifestId = userSettings[UserSettings.BOT_POLICY_APP_MANIFEST_ID];

            if (string.IsNullOrWhiteSpace(teamsAppManifestId))
            {
                _taskManager.Write("Get Manifest Id: Not Found.");
                throw new InvalidOperationException("Please put Manifest Id Settings -> Policies -> Bot policy");
            }

            var manifestVersion = userSettings[UserSettings.BOT_POLICY_APP_MANIFEST_VERSION];

            if (string.IsNullOrWhiteSpace(manifestVersion))
            {
                _taskManager.Write("Get Manifest Version: Not Found.");
                throw new InvalidOperationException("Please upload Manifest file -> Policies -> Bot policy");
            }

            var serviceId = _microsoftOnlineServicesController.GetMosServiceId(organization.PackageId);

            var mos = _microsoftOnlineServicesController.GetMicrosoftOnlineServices(serviceId, itemId);

            try
            {
                var tenantId = organizationO365Settings.TenantId?.ToString("D");


                // Only IsInstalled is used from this status. It decides whether the
                // organization-wide application permission is refreshed first.
                var teamsAppInstalationStatus = mos.GetTeamsAppInstallationStatus(tenantId, teamsAppManifestId);

                if (teamsAppInstalationStatus.IsInstalled)
                {
                    var teamsAppPermisionResult = await mos.AddOrUpdateTeamsAppApplicationPermisionForOrganizationAsync(tenantId, teamsAppManifestId);
                    if (teamsAppPermisionResult is not null && !teamsAppPermisionResult.IsSuccess)
                    {
                        _taskManager.WriteError($"Failed to add application permissions for tenant {tenantId}. " +
                                                    $"Message:'{(teamsAppPermisionResult.ErrorCodes is null ? string.Empty : string.Join(",", teamsAppPermisionResult.ErrorCodes))}'");
                    }
                }

                var arrUsers = await _organizationController.GetOrganizationAllUsers(itemId);

                var semaphore = new SemaphoreSlim(5, 5);
                var tasks = new List<Task>();

                foreach (var user in arrUsers)
                {
                    if (string.IsNullOrWhiteSpace(user.AzureObjectId))
                    {
                        _taskManager.Write($"Skiping Teams App Permsions Consent: AzureobjectId for user {user.FirstName} {user.LastName} is null Skiping.");
                        continue;
                    }

                    // Same five-slot throttle as the installation loop. The release in finally
                    // keeps the loop from stalling when a consent call throws.
                    await semaphore.WaitAsync();

                    // Start task
                    tasks.Add(Task.Run(async () =>
                    {
                        try
                        {
                            var consentResult = await mos.AddOrUpdateTeamsAppConsentForUserAsync(tenantId, user.AzureObjectId, teamsAppManifestId);

                            if (consentResult is not null)
                            {
                                if (consentResult.IsSuccess)
                                {
                                    // Success logs the service's info messages joined by commas,
                                    // or an empty message when there are none.
                                    _taskManager.Write($"Message:'{(consentResult.InfoMessages is null ? string.Empty : string.Join(",", consentResult.InfoMessages))}'");
                                }
                                else
                                {
                                    _taskManager.WriteError($"Failed to consent app for tenant {tenantId}, User {user.AzureObjectId}. " +
                                                                $"Message:'{(consentResult.ErrorCodes is null ? string.Empty : string.Join(",", consentResult.ErrorCodes))}'");
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            // The interpolation formats a tuple, so the log shows the exception
                            // message and the stack trace together in parentheses.
                            _taskManager.WriteError($"Failed to consent app for tenant {tenantId}, User {user.AzureObjectId}. " +
                                                                $"Message:'{(ex.Message, ex.StackTrace)}'");
                        }
                        finally
                        {
                            // Release so next task can start
                            semaphore.Release();
                        }
                    }));

                }

                // The outer catch logs failures from the status, permission or user-listing calls
                // without rethrowing.
                await Task.WhenAll(tasks);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }

        }

        /// <summary>
        /// Grants or updates the app's consent for a single account. This happens only when the app
        /// is already installed in the tenant; otherwise the method does nothing after validating
        /// the policy. The account is loaded through GetUserGeneralSettings, and its AzureObjectId
        /// is passed straight to the consent call.
        /// </summary>
        public async Task AddOrUpdateTeamsAppConsentForOrganizationUser(int itemId, int accountId)
        {

            using var runningTask = _taskManager.StartTask("BOT", "AddOrUpdateTeamsAppConsentForOrganizationUser", itemId);

            var organization = _organizationController.GetOrganization(itemId);

            var organizationO365Settings = _organizationController.GetOrganizationO365Settings(itemId);

            var userSettings = _userController.GetUserSettings(organization.UserId, UserSettings.BOT_POLICY);

            if (userSettings == null)
            {
                _taskManager.Write("Bot Policy Settings: Not Found.");
                throw new InvalidOperationException("Please enable Settings -> Policies -> Bot policy");
            }

            var teamsAppManifestId = userSettings[UserSettings.BOT_POLICY_APP_MANIFEST_ID];

            if (string.IsNullOrWhiteSpace(teamsAppManifestId))
            {
                _taskManager.Write("Get Manifest Id: Not Found.");
                throw new InvalidOperationException("Please put Manifest Id Settings -> Policies -> Bot policy");
            }

            var manifestVersion = userSettings[UserSettings.BOT_POLICY_APP_MANIFEST_VERSION];

            if (string.IsNullOrWhiteSpace(manifestVersion))
            {
                _taskManager.Write("Get Manifest Version: Not Found.");
                throw new InvalidOperationException("Please upload Manifest file -> Policies -> Bot policy");
            }

            var serviceId = _microsoftOnlineServicesController.GetMosServiceId(organization.PackageId);

            var mos = _microsoftOnlineServicesController.GetMicrosoftOnlineServices(serviceId, itemId);

            try
            {
                var tenantId = organizationO365Settings.TenantId?.ToString("D");


                var teamsAppInstalationStatus = mos.GetTeamsAppInstallationStatus(tenantId, teamsAppManifestId);

                if (teamsAppInstalationStatus.IsInstalled)
                {
                    var currentUser = _organizationController.GetUserGeneralSettings(itemId, accountId);

                    // A null result is ignored. A failed one is logged with the account id and the
                    // joined error codes.
                    var teamsAppPermisionResult = await mos.AddOrUpdateTeamsAppConsentForUserAsync (tenantId, currentUser.AzureObjectId, teamsAppManifestId);
                    if (teamsAppPermisionResult is not null && !teamsAppPermisionResult.IsSuccess)
                    {
                        _taskManager.WriteError($"Failed to add application permissions for tenant {tenantId}. user {accountId}" +
                                                    $"Message:'{(teamsAppPermisionResult.ErrorCodes is null ? string.Empty : string.Join(",", teamsAppPermisionResult.ErrorCodes))}'");
                    }
                }

            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }

        }

        /// <summary>
        /// Installs the app for one account, but only when the tenant already has it installed.
        /// Unlike the bulk methods, a missing policy, manifest id or manifest version is logged and
        /// the method returns instead of throwing. The O365 settings are read before the try, so a
        /// failure there reaches the caller.
        /// </summary>
        public async Task AddTeamsAppForOrganizationUserIfNeeded(int itemId, int accountId)
        {

            using var runningTask = _taskManager.StartTask("BOT", "AddTeamsAppForOrganizationUserIfNeeded", itemId);

            var organization = _organizationController.GetOrganization(itemId);

            var userSettings = _userController.GetUserSettings(organization.UserId, UserSettings.BOT_POLICY);

            if (userSettings == null)
            {
                _taskManager.Write("Bot Policy Settings: Not Found.");
                return; 
            }

            var teamsAppManifestId = userSettings[UserSettings.BOT_POLICY_APP_MANIFEST_ID];

            if (string.IsNullOrWhiteSpace(teamsAppManifestId))
            {
                _taskManager.Write("Get Manifest Id: Not Found.");
                return;
            }

            var manifestVersion = userSettings[UserSettings.BOT_POLICY_APP_MANIFEST_VERSION];

            if (string.IsNullOrWhiteSpace(manifestVersion))
            {
                _taskManager.Write("Get Manifest Version: Not Found.");
                return;
            }

            var serviceId = _microsoftOnlineServicesController.GetMosServiceId(organization.PackageId);

            var mos = _microsoftOnlineServicesController.GetMicrosoftOnlineServices(serviceId, itemId);

            var organizationO365Settings = _organizationController.GetOrganizationO365Settings(itemId);
            var tenantId = organizationO365Settings.TenantId?.ToString("D");


            try
            {
                var teamsAppInstalationStatus = await mos.GetTeamsAppInstallationStatusAsync(tenantId, teamsAppManifestId);

                if (teamsAppInstalationStatus.IsInstalled)
                {
                    // The account is loaded only after the tenant check, so nothing is fetched
                    // when the app is not installed.
                    var currentUser = _organizationController.GetAccount(itemId, accountId, false);

                    // An account without an Azure object id cannot receive the app, so the method
                    // logs the name and stops.
                    if (string.IsNullOrWhiteSpace(currentUser.AzureObjectId))
                    {
                        _taskManager.Write($"Skiping Teams App Instalation: AzureobjectId for user {currentUser.FirstName} {currentUser.LastName} is null Skiping.");
                        return;
                    }

                    var installationResult = await mos.AddTeamsAppForUserAsync(tenantId, currentUser.AzureObjectId, teamsAppInstalationStatus.InternalAppId);

                    if (installationResult is not null)
                    {
                        if (installationResult.IsSuccess)
                        {
                            _taskManager.Write($"Installed for tenant {tenantId}. user {currentUser.AzureObjectId}");
                        }
                        else
                        {
                            _taskManager.WriteError($"Failed to install app for tenant {tenantId}, User {currentUser.AzureObjectId}. " +
                                                        $"Message:'{(installationResult.ErrorCodes is null ? string.Empty : string.Join(",", installationResult.ErrorCodes))}'");
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Service failures are logged with the tenant id and not rethrown.
                _taskManager.WriteError(ex, $"Failed to install app for tenant {tenantId}.");
            }

        }

        /// <summary>
        /// Builds the bot's permission view for an email address. The email must resolve to an
        /// account with a positive id in an accessible organization, or ArgumentException is thrown
        /// and rethrown after logging. Org-level flags come from the full account record.
        /// Peer-level permissions come from the linked peer user and that user's owner.
        /// </summary>
        public UserPermissions GetUserPermissions(string email)
        {
            using var task = _taskManager.StartTask("BOT", "GetUserPermissions", email);
            try
            {
                var orgUser = _organizationController.GetAccountByEmail(email);

                if (orgUser is null || orgUser.AccountId <= 0 || LacksAccessToOrganization(orgUser.ItemId))
                {
                    throw new ArgumentException($"User {email} don't have access to the system");
                }

                var fullUser = _organizationController.GetAccount(orgUser.ItemId, orgUser.AccountId, false);
                // The full account can be null. The ?. operators below then make IsAdmin and
                // IsBotDebugEnabled default to false.
                _taskManager.Write($"Bot flags for {email}: IsBotAdmin={fullUser?.IsBotAdmin}, IsBotDebugEnabled={fullUser?.IsBotDebugEnabled}");

                // The partner organization can be null. partnerOrg?.Id is then null, the
                // FromPartnerOrg comparison is false, and PartnerOrgItemId stays null.
                var partnerOrg = GetPartnerOrg();

                var result = new UserPermissions
                {
                    OrgUser = new OrgUser
                    {
                        AccountId = orgUser.AccountId,
                        IsAdmin = fullUser?.IsBotAdmin ?? false,
                        IsBotDebugEnabled = fullUser?.IsBotDebugEnabled ?? false,
                        FromPartnerOrg = partnerOrg?.Id == orgUser.ItemId,
                        OrgItemId = orgUser.ItemId,
                        PartnerOrgItemId = partnerOrg?.Id
                    }
                };

                // A peer id that is null or not positive means the account has no usable linked
                // peer.
                var userPeerToOrgUserId = _userController.GetLinkedPeerIdByOrgUserAccountId(orgUser.AccountId);

                // Without a peer, a bot admin receives an org-level peer from BuildBotAdminPeer.
                // Anyone else is returned with Peer left unassigned.
                if (userPeerToOrgUserId is null or <= 0)
                {
                    if (result.OrgUser.IsAdmin)
                    {
                        _taskManager.Write($"User {email} is Bot Admin with no peer — granting org-level scope");
                        result.Peer = BuildBotAdminPeer(orgUser.ItemId);
                    }
                    return result;
                }

                var user = _userController.GetUser(userPeerToOrgUserId.Value);
                // A peer whose OwnerId is 0 or less acts as its own owner. For example, OwnerId 0
                // reuses the same user for both status checks.
                var peerOwner = user.OwnerId > 0 ? _userController.GetUser(user.OwnerId) : user;
                // Both the peer and its owner must be Active. If either is not, only a bot admin
                // still gets access, through the org-level peer.
                if (user.Status != UserStatus.Active || peerOwner.Status != UserStatus.Active)
                {
                    if (result.OrgUser.IsAdmin)
                    {
                        _taskManager.Write($"User {email} is Bot Admin with inactive peer — granting org-level scope");
                        result.Peer = BuildBotAdminPeer(orgUser.ItemId);
                        return result;
                    }
                    throw new ArgumentException($"User {email} don't have access to the system");
                }

                // FromPartnerOrg here compares user ids (partner org owner against peer owner),
                // while OrgUser compares organization item ids. Permissions come from the peer
                // itself, and allowed customers come from its owner.
                result.Peer = new PeerUser
                {
                    FromPartnerOrg = partnerOrg?.UserId == peerOwner.UserId,
                    PermissionsAllowed = GetPermissionsAllowed(user),
                    CustomersAllowed = GetCustomersAllowed(peerOwner)
                };

                // Only this full path logs the serialized result. The earlier returns for admins
                // without a usable peer do not.
                _taskManager.Write(JsonSerializer.Serialize(result));

                return result;
            }
            catch (Exception ex)
            {
                // Logged and rethrown, so the access-denied ArgumentException reaches the caller
                // unchanged.
                _taskManager.WriteError(ex);
                throw;
            }
        }

        /// <summary>
        /// Looks up a device user by Azure AD id and username. An unknown device user and an
        /// inaccessible organization both produce the same warning and a null result rather than an
        /// exception.
        /// </summary>
        public DeviceUserInfo GetDeviceUser(Guid azureAdId, string username)
        {
            using var task = _taskManager.StartTask("BOT", "GetDeviceUser", azureAdId);
            try
            {
                _taskManager.Write("Fetching dbAccount");

                var dbAccount = _windowsAgentController.FindDeviceUserByAzureAdIdAndUsername(azureAdId, username);

                if (dbAccount is null || LacksAccessToOrganization(dbAccount.ItemID))
                {
                    _taskManager.WriteWarning($"No Device User found for azureAdId: {azureAdId} username: {username}");
                    return null;
                }

                return dbAccount;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                throw;
            }
        }

        /// <summary>
        /// Resolves the support service level for the account with this email. It passes the
        /// account, the full list of support service levels and the organization's package context
        /// to GetUserServiceLevel. An unknown or inaccessible account yields null.
        /// </summary>
        public ServiceLevel GetUserServiceLevel(string email)
        {
            using var task = _taskManager.StartTask("BOT", "GetUserServiceLevel", email);
            try
            {
                _taskManager.Write("Fetching dbAccount");

                var dbAccount = _organizationController.GetAccountByEmail(email);

                if (dbAccount is null || LacksAccessToOrganization(dbAccount.ItemId))
                {
                    _taskManager.WriteWarning($"No Active User found for email: {email}");
                    return null;
                }

                _taskManager.Write("Fetching organization");

                var org = _organizationController.GetOrganization(dbAccount.ItemId);

                _taskManager.Write("Fetching Support Service Levels");

                var serviceLevels = _organizationController.GetSupportServiceLevels();
                // The package context is loaded from the organization's PackageId, so the level
                // reflects that package's settings.
                var packageContext = _packageController.GetPackageContext(org.PackageId, false);

                _taskManager.Write("Fetching User Service Level");
                var serviceLevel = _organizationController.GetUserServiceLevel(dbAccount, serviceLevels, packageContext);

                return serviceLevel;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                throw;
            }
        }
        /// <summary>
        /// Lists customers with their packages for the current caller, with no task logging or
        /// error wrapping. Administrators get one entry per user returned by GetUsers for their own
        /// user id. Other callers get only themselves.
        /// </summary>
        public List<CustomerOrganizationInfo> GetCustomersWithOrganizations()
        {
            List<CustomerOrganizationInfo> customers;

            if (_securityContext.User.IsInRole("Administrator"))
            {
                customers = [];
                foreach (var user in _userController.GetUsers(_securityContext.User.UserId, true, false, false))
                {
                    var item = GetCustomerOrganizationInfo(user);
                    customers.Add(item);
                }
            }
            else
            {
                var user = _userController.GetUser(_securityContext.User.UserId);

                customers = [GetCustomerOrganizationInfo(user)];
            }

            // Pruning comes in two passes. First, each customer drops packages without an
            // organization. For example, three packages with one organization leave one package.
            foreach (var customer in customers)
            {
                customer.Packages.RemoveAll(p => p.Organization == null);
            }
            // Second, customers with no package left, such as one whose packages all lacked an
            // organization, are removed from the result.
            customers.RemoveAll(c => c.Packages.Count == 0);

            return customers;
        }

        /// <summary>
        /// Returns the RDS collections the caller may use. Callers in the Administrator role get
        /// every customer's collections and the accountId is not consulted; everyone else gets the
        /// collections of that account's organization. Errors are logged and rethrown.
        /// </summary>
        public List<RdsCollection> GetAccessibleRdsCollections(int accountId)
        {
            using var task = _taskManager.StartTask("BOT", "GetAccessibleRdsCollections", accountId);
            try
            {
                if (_securityContext.User.IsInRole("Administrator"))
                {
                    _taskManager.Write("User is server admin, fetching all accessible RDS collections");
                    return GetAllCustomersRdsCollections();
                }

                _taskManager.Write("User is not server admin, fetching RDS collections for user's organization");
                return GetUserOrganizationRdsCollections(accountId);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                throw;
            }
        }
    }

}
