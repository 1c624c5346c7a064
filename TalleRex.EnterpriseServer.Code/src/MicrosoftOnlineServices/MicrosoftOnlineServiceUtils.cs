/*
 * Builds Microsoft Online Services settings and walks the organizations that use them.
 * GetMsolServiceAdditionalSettings merges Azure policy values read for the effective user with one
 * organization's tenant details, such as its application client ID, its secret from the passwords
 * controller and a non-expired certificate. The ProcessAction and Count helpers list spaces,
 * either below a root package or owned by a user. For each space they resolve the MSOL service ID
 * and the Exchange organizations, load the O365 settings, and call back only for organizations
 * whose tenant is connected, some also requiring an Azure plan. Most of these loops log each
 * failure through the task manager and continue.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Management.Automation;
using TalleRex.Base.Common;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Documentation.Passwords;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class MicrosoftOnlineServiceUtils : IMicrosoftOnlineServiceUtils
    {
        /// <summary>
        /// Returned to callers as the MsolMicrosoftLoginUrl value of the settings dictionary.
        /// </summary>
        private const string MicrosoftLoginUrl = "https://login.microsoftonline.com";

        /// <summary>
        /// Controllers are held as Defer wrappers and are reached through .Value only inside
        /// methods, so the constructor never resolves them.
        /// </summary>
        private readonly Defer<IExchangeServerController> _exchangeServerController;
        private readonly Defer<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IPackageController> _packageController;
        private readonly Defer<IPasswordsController> _passwordsController;
        /// <summary>
        /// Supplies the effective user ID used for policy and certificate lookups, and
        /// ExecuteBehalf, which runs code on behalf of user ID 1.
        /// </summary>
        private readonly SecurityContext _securityContext;
        private readonly Defer<IServerController> _serverController;
        private readonly Defer<ISystemController> _systemController;
        private readonly Defer<IUserController> _userController;
        private readonly Defer<IVaultCertificatesController> _vaultCertificatesController;
        /// <summary>
        /// Receives the exceptions that the iteration loops catch, so one failing organization or
        /// service does not stop the rest.
        /// </summary>
        private readonly ITaskManager _taskManager;

        /// <summary>
        /// Only stores the references; nothing is null-checked or resolved here.
        /// </summary>
        public MicrosoftOnlineServiceUtils(
            SecurityContext securityContext,
            Defer<IUserController> userController,
            Defer<IMicrosoftOnlineServicesController> microsoftOnlineServicesController,
            Defer<IOrganizationController> organizationController,
            Defer<IPackageController> packageController,
            Defer<IExchangeServerController> exchangeServerController,
            Defer<IServerController> serverController,
            Defer<ISystemController> systemController,
            Defer<IPasswordsController> passwordsController,
            Defer<IVaultCertificatesController> vaultCertificatesController,
            ITaskManager taskManager)
        {
            _systemController = systemController;
            _passwordsController = passwordsController;
            _vaultCertificatesController = vaultCertificatesController;
            _taskManager = taskManager;
            _securityContext = securityContext;
            _userController = userController;
            _microsoftOnlineServicesController = microsoftOnlineServicesController;
            _organizationController = organizationController;
            _packageController = packageController;
            _exchangeServerController = exchangeServerController;
            _serverController = serverController;
        }

        /// <summary>
        /// Keys that every call sets come first; tenant keys are added only for a positive itemId
        /// whose O365 settings exist. Booleans and numbers are formatted with the invariant
        /// culture, so a flag becomes "True" or "False" and 30 expiry days becomes "30".
        /// </summary>
        public StringDictionary GetMsolServiceAdditionalSettings(int serviceId, int itemId)
        {
            // Policy values come from the effective user's settings, not from the owner of
            // itemId's package, unlike GetAzurePolicySettings, which reads the package owner's
            // settings.
            var myUserId = _securityContext.User.EffectiveUserId;
            var azurePolicySettings = new AzurePolicyParameters(myUserId, _userController.Value);

            // StringDictionary keys are case-insensitive and Add throws on a duplicate key, so the
            // tenant keys added below must not collide with these, even by case.
            var settings = new StringDictionary
            {
                { "CSPartnerId", azurePolicySettings.PartnerId },
                { "TalleRexApplicationClientId", azurePolicySettings.PartnerApplicationClientId },
                { "TalleRexApplicationClientSecret", azurePolicySettings.PartnerApplicationClientSecret },
                { "MsolApplicationDisplayName", azurePolicySettings.PartnerApplicationName },
                { "ApiAuthRefreshToken", azurePolicySettings.ApiAuthRefreshToken },
                { "MsolMicrosoftLoginUrl", MicrosoftLoginUrl },
                { "MsolDefaultDomain", azurePolicySettings.MsolDefaultDomain },
                { "MsolClientIdNative", azurePolicySettings.PartnerNativeClientId },
                { "MsolPartnerUserName", azurePolicySettings.PartnerUserName },
                { "MsolAzureCurrency", azurePolicySettings.AzureCurrency },
                { "MsolAzureRegion", azurePolicySettings.AzureRegion },
                { "MsolAipLabelId", azurePolicySettings.AipLabelId },
                { "UseDedicatedProcessesForPowerShell", UseDedicatedProcessesForEolPowerShell().ToString(CultureInfo.InvariantCulture) },
                { "DaysBeforeCredentialsExpire", azurePolicySettings.DaysBeforeTenantCredentialsExpire.ToString(CultureInfo.InvariantCulture) }
            };

            // An itemId of zero or less yields only the partner-level keys above.
            if (itemId > 0)
            {
                var o365Settings = GetO365Settings(itemId);

                if (o365Settings != null)
                {
                    // Present only when settings exist; the client ID also selects which stored
                    // secret is read next.
                    settings.Add("TalleRexTenantApplicationClientId", o365Settings.TenantApplicationClientId);

                    // The secret is looked up per organization item and client ID, so two
                    // organizations with the same client ID can still hold different secrets.
                    var clientSecret = _passwordsController.Value.GetApplicationSecret(itemId, o365Settings.TenantApplicationClientId);
                    settings.Add("TalleRexTenantApplicationClientSecret", clientSecret);

                    settings.Add("MsolTenantAdminUserName", o365Settings.Username);
                    // The indirect-partner flag is not specific to this tenant, yet it is emitted
                    // only when tenant settings exist.
                    settings.Add("MsolIsIndirectPartner", _microsoftOnlineServicesController.Value.IsIndirectPartner().ToString(CultureInfo.InvariantCulture));
                    // Without a TenantId the certificate key is absent entirely rather than set to
                    // null.
                    if (o365Settings.TenantId.HasValue)
                    {
                        // The tenant GUID is formatted with "D", the 36-character hyphenated form,
                        // and the lookup also passes the effective user ID.
                        string certificate = _vaultCertificatesController.Value.GetNotExpiredCertificate(o365Settings.TenantId.Value.ToString("D", CultureInfo.InvariantCulture), myUserId);
                        settings.Add("MsolTenantApplicationClientCertificate", certificate);
                    }
                }
            }

            return settings;
        }

        /// <summary>
        /// True only when the OnlineMailboxesSettings group exists, contains the key, and its value
        /// reads as true; a missing group or key yields false.
        /// </summary>
        private bool UseDedicatedProcessesForEolPowerShell()
        {
            var systemSettings = _systemController.Value.GetSystemSettings("OnlineMailboxesSettings");
            return systemSettings != null &&
                   systemSettings.Contains("UseDedicatedProcessForPowerShell") &&
                   systemSettings.GetValueOrDefault("UseDedicatedProcessForPowerShell", false);
        }

        /// <summary>
        /// Thin pass-through so callers get O365 settings without touching the organization
        /// controller.
        /// </summary>
        public OrganizationO365Settings GetO365Settings(int itemId)
        {
            return _organizationController.Value.GetOrganizationO365Settings(itemId);
        }

        /// <summary>
        /// Settings belong to the package owner, so every package of the same owner returns the
        /// same Azure policy.
        /// </summary>
        public UserSettings GetAzurePolicySettings(int packageId)
        {
            var cmsPackage = _packageController.Value.GetPackage(packageId);
            return _userController.Value.GetUserSettings(cmsPackage.UserId, UserSettings.AZURE_POLICY);
        }

        /// <summary>
        /// Reads the CSPartnerId entry from the owner's Azure policy settings; the indexer decides
        /// what a missing entry returns.
        /// </summary>
        public string GetPartnerId(int packageId)
        {
            return GetAzurePolicySettings(packageId)["CSPartnerId"];
        }

        /// <summary>
        /// A configured DefaultMsolServiceId wins; zero means unset and falls back to the first
        /// service in the MicrosoftOnlineServices group. If there is none, 0 is returned, for
        /// example policy 0 and an empty group give 0.
        /// </summary>
        public int GetDefaultMsolServiceId()
        {
            int serviceId = 0;
            // The result is whatever the lambda assigned to the captured serviceId by the time
            // ExecuteBehalf returns.
            _securityContext.ExecuteBehalf(1, () =>
            {
                var parameters = new AzurePolicyParameters(1, _userController.Value);
                serviceId = parameters.DefaultMsolServiceId;
                if (serviceId == 0)
                {
                    var service = _serverController.Value.GetServicesByGroupName("MicrosoftOnlineServices").FirstOrDefault();
                    if (service != null)
                    {
                        serviceId = service.ServiceId;
                    }
                }
            });

            return serviceId;
        }

        /// <summary>
        /// Every service in the group is visited as user ID 1. A null action still enumerates the
        /// services but invokes nothing.
        /// </summary>
        public void ProcessActionForAllMsolServicesIds(Action<int> action)
        {
            _securityContext.ExecuteBehalf(1, () =>
            {
                foreach (var serviceInfo in _serverController.Value.GetServicesByGroupName("MicrosoftOnlineServices"))
                {
                    try
                    {
                        // Exceptions from one service are logged and the loop moves on to the next
                        // service ID.
                        action?.Invoke(serviceInfo.ServiceId);
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteError(
                            ex,
                            $"MSOL service '{serviceInfo.ServiceId}' could not be reached; continuing with the remaining services.");
                    }
                }
            });
        }

        /// <summary>
        /// GetUser enforces access before any space is read. Organizations qualify when their O365
        /// settings carry a TenantId. There is no try/catch, so the first exception from a lookup
        /// or from action stops the whole walk.
        /// </summary>
        public void ProcessActionForAllOrganizations(int userId, Action<int> action)
        {
            var user = GetUser(userId);

            foreach (var space in _packageController.Value.GetMyPackages(user.Id))
            {
                foreach (var organization in _exchangeServerController.Value.GetExchangeOrganizations(space.PackageId, true))
                {
                    var o365Settings = _organizationController.Value.GetOrganizationO365Settings(organization.Id);
                    if (o365Settings?.TenantId != null)
                    {
                        action.Invoke(organization.Id);
                    }
                }
            }
        }

        /// <summary>
        /// Qualifies organizations by a TenantId and a non-empty AzurePlanId, and passes the owner
        /// of the organization's own package as the second argument. GetPackage runs for every
        /// organization, including those that are then skipped.
        /// </summary>
        public void ProcessActionForAllOrgsWithAzureSubscription(int userId, Action<int, int> action)
        {
            var user = GetUser(userId);

            foreach (var space in _packageController.Value.GetMyPackages(user.Id))
            {
                foreach (var organization in _exchangeServerController.Value.GetExchangeOrganizations(space.PackageId, true))
                {
                    var o365Settings = _organizationController.Value.GetOrganizationO365Settings(organization.Id);
                    var cmsPackage = _packageController.Value.GetPackage(organization.PackageId);
                    if (o365Settings != null &&
                        o365Settings.TenantId.HasValue &&
                        !string.IsNullOrEmpty(o365Settings.OrganizationAzureSettings?.AzurePlanId))
                    {
                        action.Invoke(organization.Id, cmsPackage.UserId);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike ProcessActionForAllO365Organizations, the root package is not added explicitly,
        /// so it is visited only if GetPackagePackages returns it.
        /// </summary>
        public void ProcessActionForAllO365OrgsWithAzureSubscription(
            int rootPackageId,
            Action<Organization, int, OrganizationO365Settings, MicrosoftOnlineServicesProxy> action)
        {
            ArgumentNullException.ThrowIfNull(action);

            // Materialized up front so the package list is read once before any callback runs.
            var packagesId = _packageController.Value.GetPackagePackages(rootPackageId, true).Select(p => p.PackageId).ToArray();
            foreach (var packageId in packagesId)
            {
                // A service ID of 0 means the space has no MSOL service, and its organizations are
                // not listed at all.
                var msolServiceId = _packageController.Value.GetPackageServiceId(packageId, "MicrosoftOnlineServices");
                if (msolServiceId == 0)
                {
                    continue;
                }

                // This call sits outside the per-organization try, so a failure here aborts the
                // whole method.
                var organizations = _exchangeServerController.Value.GetExchangeOrganizations(packageId, true);
                foreach (var organization in organizations)
                {
                    try
                    {
                        // The proxy is built before the settings check, so a failure to build it
                        // is logged even for organizations that would not have qualified.
                        var msol = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(msolServiceId, organization.Id);
                        var o365Settings = _organizationController.Value.GetOrganizationO365Settings(organization.Id);

                        if (o365Settings != null &&
                            o365Settings.TenantId.HasValue &&
                            !string.IsNullOrEmpty(o365Settings.OrganizationAzureSettings?.AzurePlanId))
                        {
                            action.Invoke(organization, packageId, o365Settings, msol);
                        }
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteError(ex, $"Organization '{organization.Name}'");
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same package, service and Azure plan filters as
        /// ProcessActionForAllO365OrgsWithAzureSubscription but builds no proxy. Its count can
        /// therefore exceed the callbacks made there when proxy creation fails for a qualifying
        /// organization.
        /// </summary>
        public int CountAllO365OrganizationsWithAzureSubscription(int rootPackageId)
        {
            int count = 0;

            var packagesId = _packageController.Value.GetPackagePackages(rootPackageId, true).Select(p => p.PackageId).ToArray();
            foreach (var packageId in packagesId)
            {
                var msolServiceId = _packageController.Value.GetPackageServiceId(packageId, "MicrosoftOnlineServices");
                if (msolServiceId == 0)
                {
                    continue;
                }

                var organizations = _exchangeServerController.Value.GetExchangeOrganizations(packageId, true);
                foreach (var organization in organizations)
                {
                    try
                    {
                        var o365Settings = _organizationController.Value.GetOrganizationO365Settings(organization.Id);
                        if (o365Settings != null &&
                            o365Settings.TenantId.HasValue &&
                            !string.IsNullOrEmpty(o365Settings.OrganizationAzureSettings?.AzurePlanId))
                        {
                            count++;
                        }
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteError(ex, $"Organization '{organization.Name}'");
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Same walk with no skip reporting.
        /// </summary>
        public void ProcessActionForAllO365Organizations(
            int rootPackageId,
            Action<Organization, int, OrganizationO365Settings, MicrosoftOnlineServicesProxy> action)
        {
            ProcessActionForAllO365Organizations(rootPackageId, action, null);
        }

        /// <summary>
        /// Walks the descendant packages plus the root itself and requires only a connected tenant,
        /// not an Azure plan. Errors are caught at two levels: one organization failing is logged
        /// and the package continues, while a failed service lookup or organization listing logs
        /// and moves to the next package.
        /// </summary>
        public void ProcessActionForAllO365Organizations(
            int rootPackageId,
            Action<Organization, int, OrganizationO365Settings, MicrosoftOnlineServicesProxy> action,
            Action<Organization, string> onSkipped)
        {
            // Union compares package objects, so a root instance already in the descendants would
            // appear twice; DistinctBy then keeps one entry per PackageId. For example,
            // descendants 5 and 7 with root 3 give 5, 7, 3, and descendants 3, 5 with root 3 still
            // give 3, 5.
            var packages = _packageController.Value
                .GetPackagePackages(rootPackageId, true)
                .Union(new[] { _packageController.Value.GetPackage(rootPackageId) })
                .DistinctBy(info => info.PackageId);

            foreach (var package in packages)
            {
                try
                {
                    var msolServiceId = _packageController.Value.GetPackageServiceId(package.PackageId, "MicrosoftOnlineServices");
                    if (msolServiceId == 0)
                    {
                        // The space has no MSOL service: report its organizations as skipped.
                        if (onSkipped != null)
                        {
                            // If onSkipped throws here, the package-level catch logs it and the
                            // remaining organizations of this space are not reported.
                            foreach (var skippedOrg in _exchangeServerController.Value.GetExchangeOrganizations(package.PackageId, true))
                            {
                                onSkipped.Invoke(skippedOrg, "the hosting space has no Microsoft Online Services");
                            }
                        }
                        continue;
                    }

                    var organizations = _exchangeServerController.Value.GetExchangeOrganizations(package.PackageId, true);
                    foreach (var organization in organizations)
                    {
                        try
                        {
                            var msol = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(msolServiceId, organization.Id);
                            var o365Settings = _organizationController.Value.GetOrganizationO365Settings(organization.Id);

                            // Organizations without settings or a TenantId go to onSkipped instead
                            // of action.
                            if (o365Settings != null && o365Settings.TenantId.HasValue)
                            {
                                action.Invoke(organization, package.PackageId, o365Settings, msol);
                            }
                            else
                            {
                                onSkipped?.Invoke(organization, "the Microsoft 365 tenant is not connected");
                            }
                        }
                        catch (Exception ex)
                        {
                            _taskManager.WriteError(ex, $"Error of processing O365 Organization '{organization.Name}'");
                        }
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex, $"Error of processing O365 Organizations for packageId={package.PackageId}");
                }
            }
        }

        /// <summary>
        /// Async form of the walk without skip reporting. Each action is awaited before the next
        /// organization starts, so organizations run one at a time, and a faulted task is caught
        /// and logged per organization.
        /// </summary>
        public async global::System.Threading.Tasks.Task ProcessActionForAllO365OrganizationsAsync(
            int rootPackageId,
            Func<Organization, int, OrganizationO365Settings, MicrosoftOnlineServicesProxy, global::System.Threading.Tasks.Task> action)
        {
            var packages = _packageController.Value
                .GetPackagePackages(rootPackageId, true)
                .Union(new[] { _packageController.Value.GetPackage(rootPackageId) })
                .DistinctBy(info => info.PackageId);

            foreach (var package in packages)
            {
                try
                {
                    var msolServiceId = _packageController.Value.GetPackageServiceId(package.PackageId, "MicrosoftOnlineServices");
                    if (msolServiceId == 0)
                    {
                        continue;
                    }

                    var organizations = _exchangeServerController.Value.GetExchangeOrganizations(package.PackageId, true);
                    foreach (var organization in organizations)
                    {
                        try
                        {
                            var msol = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(msolServiceId, organization.Id);
                            var o365Settings = _organizationController.Value.GetOrganizationO365Settings(organization.Id);

                            if (o365Settings != null && o365Settings.TenantId.HasValue)
                            {
                                await action.Invoke(organization, package.PackageId, o365Settings, msol);
                            }
                        }
                        catch (Exception ex)
                        {
                            _taskManager.WriteError(ex, $"Error of processing O365 Organization '{organization.Name}'");
                        }
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex, $"Error of processing O365 Organizations for packageId={package.PackageId}");
                }
            }
        }

        /// <summary>
        /// A missing user is rejected, and so is any Administrator unless the caller's effective
        /// user ID is 1. For example, caller 42 requesting an administrator throws, while caller 1
        /// gets the user back. Non-administrator users are returned whoever calls.
        /// </summary>
        public UserInfoInternal GetUser(int userId)
        {
            var user = _userController.Value.GetUser(userId);
            if (user == null)
            {
                throw new AccessViolationException("There are no permissions for access");
            }

            if (user.Role == UserRole.Administrator && _securityContext.User.EffectiveUserId != 1)
            {
                throw new AccessViolationException("There are no permissions for access");
            }

            return user;
        }

        /// <summary>
        /// Passes the arguments straight to Utils.RepeatingRunAttempts, where the retry and delay
        /// behaviour is decided.
        /// </summary>
        public void RepeatingRunAttempts(int maxAttempts, int delayBetweenAttemptsInMs, Action action)
        {
            Utils.RepeatingRunAttempts(maxAttempts, delayBetweenAttemptsInMs, action);
        }

        /// <summary>
        /// A missing organization throws before o365Settings is assigned. Otherwise the settings
        /// are always returned through the out parameter, but the proxy is null when the package's
        /// service ID is not positive, so callers must check it separately.
        /// </summary>
        public MicrosoftOnlineServicesProxy GetMicrosoftOnlineService(out OrganizationO365Settings o365Settings, int itemId)
        {
            var org = _organizationController.Value.GetOrganization(itemId, false);
            if (org == null)
            {
                throw new ItemNotFoundException("Organization not found");
            }

            o365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);

            // The service ID comes from GetMosServiceId on the MSOL controller, whereas the
            // iteration loops use the package controller's GetPackageServiceId.
            var msolServiceId = _microsoftOnlineServicesController.Value.GetMosServiceId(org.PackageId);

            if (msolServiceId > 0)
            {
                return _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(msolServiceId, itemId);
            }

            return null;
        }
    }
}
