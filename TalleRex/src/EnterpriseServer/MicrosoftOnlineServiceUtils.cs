/*
 * Gathers Microsoft Online service settings for the enterprise server, and walks a user's packages
 * and organizations to find a Microsoft Online service or to run callbacks on configured
 * organizations. Settings come from one of two sources: the per-service settings when Microsoft
 * Online service properties exist, otherwise the "AzurePolicy" user settings. Organization O365
 * settings are read through the organization controller, and their stored password is replaced
 * with its decrypted value before they are returned or merged into a settings dictionary. The
 * methods that take a user id go through GetUser, which applies an access check before packages
 * are enumerated. Collaborators are held as Lazy values and resolved only when first used.
 */
using System;
using System.Collections.Specialized;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEsToServerProxy.Proxy;
using TalleRex.Core.Common.HostedSolution;

namespace TalleRex.EnterpriseServer
{
    public class MicrosoftOnlineServiceUtils : IMicrosoftOnlineServiceUtils
    {
        /// <summary>
        /// Every dependency is wrapped in Lazy, so the constructor only stores them, and each
        /// controller is created on its first .Value access.
        /// </summary>
        private readonly Lazy<SecurityContext> _securityContext;

        private readonly Lazy<IUserController> _userController;

        private readonly Lazy<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;

        private readonly Lazy<IOrganizationController> _organizationController;

        private readonly Lazy<IPackageController> _packageController;

        private readonly Lazy<IExchangeServerController> _exchangeServerController;

        private readonly Lazy<ISystemController> _systemController;

        private readonly Lazy<IServerController> _serverController;

        private const string ResourceUrl = "https://graph.windows.net";

        private const string MicrosoftLoginUrl = "https://login.microsoftonline.com";

        public MicrosoftOnlineServiceUtils(
            Lazy<SecurityContext> securityContext,
            Lazy<IUserController> userController,
            Lazy<IMicrosoftOnlineServicesController> microsoftOnlineServicesController,
            Lazy<IOrganizationController> organizationController,
            Lazy<IPackageController> packageController,
            Lazy<IExchangeServerController> exchangeServerController,
            Lazy<IServerController> serverController,
            Lazy<ISystemController> systemController)
        {
            _systemController = systemController;
            _securityContext = securityContext;
            _userController = userController;
            _microsoftOnlineServicesController = microsoftOnlineServicesController;
            _organizationController = organizationController;
            _packageController = packageController;
            _exchangeServerController = exchangeServerController;
            _serverController = serverController;
        }

        public StringDictionary GetMsolServiceAdditionalSettings(int serviceId = 0, int itemId = 0)
        {
            // Policy settings are read for the effective user of the current security context, not
            // for the owner of serviceId or itemId.
            var userId =_securityContext.Value.User.EffectiveUserId;
            var azureSettings = _userController.Value.GetUserSettings(userId, "AzurePolicy");
            var usePolicyProperties = _microsoftOnlineServicesController.Value.IsExistsMsolServicesProperties(serviceId);
            // Without service properties this is always true. Otherwise the stored setting
            // decides, and a missing value counts as "False". For example, with properties present
            // and "True" stored, the result is true. bool.Parse throws on any text that is not a
            // boolean.
            var useRefreshTokenForApiAuth = !usePolicyProperties || bool.Parse(azureSettings["UseRefreshTokenForApiAuth"] ?? "False");

            // StringDictionary keys are case-insensitive. "MsolUsePolicyProperties" holds the
            // inverse of usePolicyProperties, so it is "True" exactly when no service properties
            // exist.
            var dictionary = new StringDictionary
            {
                { "CSPartnerId", azureSettings["CSPartnerId"] },
                { "TalleRexApplicationClientId", azureSettings["TalleRexApplicationClientId"] },
                { "TalleRexApplicationClientSecret", azureSettings["TalleRexApplicationClientSecret"] },
                { "MsolApplicationDisplayName", azureSettings["MsolApplicationDisplayName"] },
                { "ApiAuthRefreshToken", azureSettings["ApiAuthRefreshToken"] },
                { "UseRefreshTokenForApiAuth", useRefreshTokenForApiAuth.ToString() },
                { "MsolUsePolicyProperties", (!usePolicyProperties).ToString() },
                { "MsolResourceUrl", ResourceUrl },
                { "MsolMicrosoftLoginUrl", MicrosoftLoginUrl },
                { "MsolDefaultDomain", azureSettings["MsolDefaultDomain"] },
                { "MsolClientIdNative", azureSettings["MsolClientIdNative"] },
                { "MsolPartnerUserName", azureSettings["MsolPartnerUserName"] },
                { "MsolAzureCurrency", azureSettings["MsolAzureCurrency"] },
                { "MsolAzureRegion", azureSettings["MsolAzureRegion"] },
                { "MsolDirectoryForDocsProtection", azureSettings["MsolDirectoryForDocsProtection"] },
            };

            // With the default itemId of 0, the lookup still runs, and the tenant admin keys are
            // added only if settings come back for that id.
            var msolOrganizationSettings = GetO365SettingsWithDecryptedPassword(itemId);

            if (msolOrganizationSettings is not null)
            {
                // These two keys are not in the initializer above, so Add cannot hit a duplicate
                // key here.
                dictionary.Add("MsolTenantAdminUserName", msolOrganizationSettings.Username);
                dictionary.Add("MsolTenantAdminPassword", msolOrganizationSettings.Password);
            }

            return dictionary;
        }

        public OrganizationO365Settings GetO365SettingsWithDecryptedPassword(int itemId)
        {
            var msolAdminSettings = _organizationController.Value.GetOrganizationO365Settings(itemId);
            if (msolAdminSettings is null)
            {
                return null;
            }
            // The decrypted value overwrites Password on the same object that is returned, so
            // callers get plain credentials.
            var decryptedPassword = CryptoUtils.Decrypt(msolAdminSettings.Password, _systemController);
            msolAdminSettings.Password = decryptedPassword;
            return msolAdminSettings;
        }

        public UserSettings GetAzurePolicySettings(int packageId)
        {
            var enterpriseServerPackage = _packageController.Value.GetPackage(packageId);
            // Policy settings belong to the user who owns the package, not to the current caller.
            var azureSettings = _userController.Value.GetUserSettings(enterpriseServerPackage.UserId, "AzurePolicy");

            return azureSettings;
        }

        public string GetPartnerId(int packageId)
        {
            // With service properties present, the partner id is the "AccountId" setting of the
            // package's Microsoft Online service. Otherwise it is the owner's "CSPartnerId" policy
            // setting.
            if (_microsoftOnlineServicesController.Value.IsExistsMsolServicesProperties())
            {
                var serviceId = _microsoftOnlineServicesController.Value.GetMosServiceId(packageId);

                return _serverController.Value.GetServiceSettings(serviceId)["AccountId"];
            }
            return GetAzurePolicySettings(packageId)["CSPartnerId"];
        }

        public string GetMosSettingValue(string settingName, int packageId)
        {
            // Any exception from the lookups yields an empty string, so a failure looks the same
            // as a missing setting.
            try
            {
                if (_microsoftOnlineServicesController.Value.IsExistsMsolServicesProperties())
                {
                    var serviceId = _microsoftOnlineServicesController.Value.GetMosServiceId(packageId);

                    return _serverController.Value.GetServiceSettings(serviceId)[settingName];
                }

                var azureSettings = GetAzurePolicySettings(packageId);
                // Maps service-setting names onto policy keys, for example "ClientId" to
                // "TalleRexApplicationClientId". The two URL names return the class constants
                // without a lookup, and unlisted names return an empty string.
                switch (settingName)
                {
                    case "AccountId":
                        return azureSettings["CSPartnerId"];
                    case "AzureCurrency":
                        return azureSettings["MsolAzureCurrency"];
                    case "AzureRegion":
                        return azureSettings["MsolAzureRegion"];
                    case "ClientId":
                        return azureSettings["TalleRexApplicationClientId"];
                    case "ClientIdNative":
                        return azureSettings["MsolClientIdNative"];
                    case "ClientSecret":
                        return azureSettings["TalleRexApplicationClientSecret"];
                    case "DefaultDomain":
                        return azureSettings["MsolDefaultDomain"];
                    case "MicrosoftLoginUrl":
                        return MicrosoftLoginUrl;
                    case "PartnerUserName":
                        return azureSettings["MsolPartnerUserName"];
                    case "ResourceUrl":
                        return ResourceUrl;
                    default:
                        return string.Empty;
                }
            }
            catch
            {
                return string.Empty;
            }
        }

        public int GetFirstMsolServiceId(int userId)
        {
            // GetUser throws when the access check fails, so no package is read for a forbidden
            // user.
            var user = GetUser(userId);
            var packages = _packageController.Value.GetMyPackages(user.Id);

            // Searches depth-first: the sub-packages of the first package are checked before those
            // of the next package. The first positive service id wins, and 0 means none was found.
            foreach (var package in packages)
            {
                var subPackages = _packageController.Value.GetPackagePackages(package.PackageId, true);
                foreach (var subPackage in subPackages)
                {
                    var mosServiceId = _packageController.Value.GetPackageServiceId(subPackage.PackageId,"MicrosoftOnlineServices");
                    if (mosServiceId > 0)
                    {
                        return mosServiceId;
                    }
                }
            }

            return 0;
        }

        public void ProcessActionForAllOrganizations(int userId, Action<int, int> action)
        {
            // The access check in GetUser runs first, and it throws before any package is read.
            var user = GetUser(userId);
            var packages = _packageController.Value.GetMyPackages(user.Id);

            foreach (var package in packages)
            {
                var organizations = _exchangeServerController.Value.GetExchangeOrganizations(package.PackageId);
                foreach (var organization in organizations)
                {
                    var organizationO365Settings = _organizationController.Value.GetOrganizationO365Settings(organization.Id);
                    // The package is fetched for every organization, even one the filter below
                    // skips. The callback receives the user id of the package owner.
                    var organizationPackage = _packageController.Value.GetPackage(organization.PackageId);

                    // An organization qualifies only with O365 settings, a non-null tenant id and
                    // a non-empty Azure subscription id.
                    if (organizationO365Settings is not null &&
                        organizationO365Settings.TenantId is not null &&
                        !string.IsNullOrEmpty(organizationO365Settings.OrganizationAzureSettings?.SubscriptionId))
                    {
                        action.Invoke(organization.Id, organizationPackage.UserId);
                    }
                }
            }
        }

        public void ProcessActionForAllO365Organizations(int rootPackageId,
            Action<Organization, int, OrganizationO365Settings, CoreEsToServerProxy.Proxy.MicrosoftOnlineServices> action)
        {
            // Only direct results of GetPackagePackages with a Microsoft Online service are
            // visited. Their organizations are handled under that sub-package's id.
            var subPackages = _packageController.Value.GetPackagePackages(rootPackageId);
            foreach (var subPackage in subPackages)
            {
                var serviceId = _packageController.Value.GetPackageServiceId(subPackage.PackageId,"MicrosoftOnlineServices");
                if (serviceId != 0)
                {
                    var organizations = _exchangeServerController.Value.GetExchangeOrganizations(subPackage.PackageId);
                    // One service proxy is created per sub-package and passed to the callback for
                    // each of its qualifying organizations.
                    var msProxy = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(serviceId);

                    foreach (var organization in organizations)
                    {
                        var organizationO365Settings = _organizationController.Value.GetOrganizationO365Settings(organization.Id);

                        // The same qualification as in ProcessActionForAllOrganizations: settings,
                        // a tenant id and a subscription id must all be present.
                        if (organizationO365Settings is not null &&
                            organizationO365Settings.TenantId is not null &&
                            !string.IsNullOrEmpty(organizationO365Settings.OrganizationAzureSettings?.SubscriptionId))
                        {
                            action.Invoke(organization, subPackage.PackageId, organizationO365Settings, msProxy);
                        }
                    }
                }
            }
        }

        public UserInfoInternal GetUser(int userId)
        {
            var user = _userController.Value.GetUser(userId);
            // A missing user and a forbidden administrator raise the same exception, so the caller
            // cannot tell the two cases apart.
            if (user is null)
            {
                throw new AccessViolationException("There are no permissions for access");
            }
            // Administrator accounts can be reached only when the effective caller's id is 1. For
            // example, caller 5 asking for an administrator throws, while caller 1 gets the user
            // back.
            if (user.Role == UserRole.Administrator && _securityContext.Value.User.EffectiveUserId != 1)
            {
                throw new AccessViolationException("There are no permissions for access");
            }
            return user;
        }

        public void RepeatingRunAttempts(int maxAttempts, int delayBetweenAttemptsInMs, Action action)
        {
            // Passes straight through to the shared utility, with the same attempt count, delay
            // and action.
            CoreBase.Common.Utils.RepeatingRunAttempts(maxAttempts, delayBetweenAttemptsInMs, action);
        }

        public CoreEsToServerProxy.Proxy.MicrosoftOnlineServices GetMicrosoftOnlineService(out OrganizationO365Settings o365Settings, int itemId)
        {
            var organization = _organizationController.Value.GetOrganization(itemId);
            // The organization must exist before its settings are read, because its PackageId
            // picks the service below.
            if (organization == null)
            {
                throw new ApplicationException("Organization not found");
            }

            // An organization with no O365 settings is reported the same way as a missing
            // organization. The object handed back through the out parameter carries the
            // decrypted password.
            o365Settings = GetO365SettingsWithDecryptedPassword(itemId);
            if (o365Settings == null)
            {
                throw new ApplicationException("Organization O365 settings not found");
            }

            var msolServiceId = _microsoftOnlineServicesController.Value.GetMosServiceId(organization.PackageId);
            // When no positive service id exists, the method returns null, but o365Settings has
            // already been assigned and stays set for the caller.
            if (msolServiceId > 0)
            {
                return _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(msolServiceId, itemId);
            }

            return null;
        }
    }
}
