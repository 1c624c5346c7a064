/*
 * Collects Microsoft Online connection settings and walks hosting packages to find Microsoft
 * Online services and the organizations linked to O365. Settings come from per-service properties
 * when any exist; otherwise they come from "AzurePolicy" user settings, and two fixed endpoint
 * constants fill in the URLs. O365 settings are read per organization item, and their stored
 * password is decrypted in place before use. The traversal methods invoke a caller-supplied action
 * for each organization that has settings, a tenant id and a non-empty subscription id. The
 * user-based traversals first pass through the GetUser access check.
 */
using System;
using System.Collections.Specialized;
using TalleRex.Providers.MicrosoftOnline;
using TalleRex.Providers.MicrosoftOnline.Rest.Models;
using TalleRex.Providers.OfficeSync;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.OS;
using TalleRex.Providers.ResultObjects;
using TalleRex.Providers.Utils;


namespace TalleRex.EnterpriseServer
{
	public static class MicrosoftOnlineServiceUtils
    {
        /// <summary>
        /// Endpoint constants are always added to the additional settings and are returned by the
        /// policy fallback of GetMosSettingValue.
        /// </summary>
        private const string ResourceUrl = "https://graph.windows.net";
        private const string MicrosoftLoginUrl = "https://login.microsoftonline.com";

        /// <summary>
        /// Policy values are read for the current effective user, not for a package owner.
        /// serviceId only decides whether service properties exist, and itemId selects the
        /// organization whose tenant admin credentials are appended.
        /// </summary>
        public static StringDictionary GetMsolServiceAdditionalSettings(int serviceId = 0, int itemId = 0)
        {
            UserSettings providerPolicySettings = UserController.GetUserSettings(SecurityContext.User.EffectiveUserId, "AzurePolicy");

            var msolServicePropertiesExist = MicrosoftOnlineServicesController.IsExistsMsolServicesProperties(serviceId);
            // With no service properties the flag is forced true. Otherwise the policy value is
            // parsed, and an absent value counts as "False": properties present with no value
            // gives false, while no properties gives true. bool.Parse throws on text other than
            // true or false.
            var useRefreshTokenForApiAuth = !msolServicePropertiesExist || bool.Parse(providerPolicySettings["UseRefreshTokenForApiAuth"] ?? "False");

            // "MsolUsePolicyProperties" is the inverse of property existence, so it and a forced
            // refresh-token flag are true together. StringDictionary stores keys
            // case-insensitively.
            var msolServerSettings = new StringDictionary
            {
                { "CSPartnerId", providerPolicySettings["CSPartnerId"] },
                { "TalleRexApplicationClientId", providerPolicySettings["TalleRexApplicationClientId"] },
                { "TalleRexApplicationClientSecret", providerPolicySettings["TalleRexApplicationClientSecret"] },
                { "MsolApplicationDisplayName", providerPolicySettings["MsolApplicationDisplayName"] },
                { "ApiAuthRefreshToken", providerPolicySettings["ApiAuthRefreshToken"] },
                { "UseRefreshTokenForApiAuth", useRefreshTokenForApiAuth.ToString()},
                { "MsolUsePolicyProperties", (!msolServicePropertiesExist).ToString() },
                { "MsolResourceUrl", ResourceUrl },
                { "MsolMicrosoftLoginUrl", MicrosoftLoginUrl },
                { "MsolDefaultDomain", providerPolicySettings["MsolDefaultDomain"] },
                { "MsolClientIdNative", providerPolicySettings["MsolClientIdNative"] },
                { "MsolPartnerUserName", providerPolicySettings["MsolPartnerUserName"] },
                { "MsolAzureCurrency", providerPolicySettings["MsolAzureCurrency"] },
                { "MsolAzureRegion", providerPolicySettings["MsolAzureRegion"] },
                { "MsolDirectoryForDocsProtection", providerPolicySettings["MsolDirectoryForDocsProtection"] }
            };

            var o365Settings = GetO365SettingsWithDecryptedPassword(itemId);

            // Credentials are appended only for organizations with O365 settings, and the password
            // added here is already decrypted.
            if (o365Settings != null)
            {
                msolServerSettings.Add("MsolTenantAdminUserName", o365Settings.Username);
                msolServerSettings.Add("MsolTenantAdminPassword", o365Settings.Password);
            }

            return msolServerSettings;
        }

        /// <summary>
        /// Mutates the fetched settings object, so its Password holds plaintext from here on.
        /// Returns null when the item has no O365 settings.
        /// </summary>
        internal static OrganizationO365Settings GetO365SettingsWithDecryptedPassword(int itemId)
        {
            OrganizationO365Settings o365Settings = OrganizationController.GetOrganizationO365Settings(itemId);
            if (o365Settings == null)
            {
                return null;
            }
            var decryptedPassword = CryptoUtils.Decrypt(o365Settings.Password);
            o365Settings.Password = decryptedPassword;
            return o365Settings;
        }

        /// <summary>
        /// Reads the policy of the package's owner, which can differ from the effective user used
        /// by GetMsolServiceAdditionalSettings.
        /// </summary>
        public static UserSettings GetAzurePolicySettings(int packageId)
        {
            var package = PackageController.GetPackage(packageId);
            return UserController.GetUserSettings(package.UserId, "AzurePolicy");
        }

        public static string GetPartnerId(int packageId)
        {
            // Existence is checked with service id 0. When properties exist, the partner id comes
            // from the package's service settings under "AccountId"; otherwise it comes from the
            // owner's "CSPartnerId" policy value.
            if (MicrosoftOnlineServicesController.IsExistsMsolServicesProperties(0))
            {
                int msolServiceId = MicrosoftOnlineServicesController.GetMosServiceId(packageId);
                return ServerController.GetServiceSettings(msolServiceId)["AccountId"];
            }
            return GetAzurePolicySettings(packageId)["CSPartnerId"];
        }

        /// <summary>
        /// Uses the same source choice as GetPartnerId, but for any setting name.
        /// </summary>
        public static string GetMosSettingValue(string settingName, int packageId)
        {
            try
            {
                if (MicrosoftOnlineServicesController.IsExistsMsolServicesProperties(0))
                {
                    int msolServiceId = MicrosoftOnlineServicesController.GetMosServiceId(packageId);
                    return ServerController.GetServiceSettings(msolServiceId)[settingName];
                }

                var settingsValues = GetAzurePolicySettings(packageId);

                // The fallback maps service setting names to policy keys. The two URL names return
                // the constants, and unknown names return an empty string.
                switch (settingName)
                {
                    case "AccountId":
                        return settingsValues["CSPartnerId"];
                    case "ClientId":
                        return settingsValues["TalleRexApplicationClientId"];
                    case "ClientSecret":
                        return settingsValues["TalleRexApplicationClientSecret"];
                    case "MicrosoftLoginUrl":
                        return MicrosoftLoginUrl;
                    case "ResourceUrl":
                        return ResourceUrl;
                    case "DefaultDomain":
                        return settingsValues["MsolDefaultDomain"];
                    case "ClientIdNative":
                        return settingsValues["MsolClientIdNative"];
                    case "PartnerUserName":
                        return settingsValues["MsolPartnerUserName"];
                    case "AzureCurrency":
                        return settingsValues["MsolAzureCurrency"];
                    case "AzureRegion":
                        return settingsValues["MsolAzureRegion"];
                    default:
                        return string.Empty;
                }
            }
            catch
            {
                // Any exception from the lookups becomes an empty string, so a caller cannot tell
                // a failure from an unset value.
                return string.Empty;
            }
        }

        /// <summary>
        /// Each package of the owner is checked first by itself and then through its child
        /// packages, and the first positive service id is returned. If package A has none but its
        /// child B has service 7, the result is 7 before the next top-level package is examined.
        /// Returns 0 when nothing is found.
        /// </summary>
        public static int GetFirstMsolServiceId(int userId)
        {
            var owner = GetUser(userId);
            var packages = PackageController.GetMyPackages(owner.Id);
            foreach (var package in packages)
            {
                var serviceId = PackageController.GetPackageServiceId(package.PackageId, "MicrosoftOnlineServices");
                if (serviceId > 0)
                {
                    return serviceId;
                }
                foreach (var childPackage in PackageController.GetPackagePackages(package.PackageId, true))
                {
                    serviceId = PackageController.GetPackageServiceId(childPackage.PackageId, "MicrosoftOnlineServices");
                    if (serviceId > 0)
                    {
                        return serviceId;
                    }
                }
            }
            return 0;
        }

        public static void ProcessActionForAllOrganizations(int userId, Action<int, int> action)
        {
            // Throws before any traversal if the access check fails.
            var owner = GetUser(userId);
            var packages = PackageController.GetMyPackages(owner.Id);
            foreach (var package in packages)
            {
                var exchangeOrganizations = ExchangeServerController.GetExchangeOrganizations(package.PackageId, true);
                foreach (var exchangeOrganization in exchangeOrganizations)
                {
                    var organization = OrganizationController.GetOrganizationO365Settings(exchangeOrganization.Id);
                    // The package is loaded before filtering, so its owner id can be passed to the
                    // action; that owner may differ from userId.
                    var organizationPackage = PackageController.GetPackage(exchangeOrganization.PackageId);
                    // A null OrganizationAzureSettings counts as an empty subscription id through
                    // the null-conditional access.
                    if (organization != null 
                        && organization.TenantId.HasValue 
                        && !string.IsNullOrEmpty(organization.OrganizationAzureSettings?.SubscriptionId))
                    {
                        action(exchangeOrganization.Id, organizationPackage.UserId);
                    }
                }
            }
        }

        /// <summary>
        /// Child packages without a Microsoft Online service are skipped. The service is loaded
        /// once per package with item id 0 and shared by all organizations in that package. No
        /// access check is made here.
        /// </summary>
        public static void ProcessActionForAllO365Organizations(int rootPackageId, Action<Organization, int, OrganizationO365Settings, MicrosoftOnlineServices> action)
        {
            var packages = PackageController.GetPackagePackages(rootPackageId, true);
            foreach (var package in packages)
            {
                var serviceId = PackageController.GetPackageServiceId(package.PackageId, "MicrosoftOnlineServices");
                if (serviceId == 0) continue;

                var exchangeOrganizations = ExchangeServerController.GetExchangeOrganizations(package.PackageId, true);
                var msolService = MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(serviceId, 0);
                foreach (var exchangeOrganization in exchangeOrganizations)
                {
                    var organization = OrganizationController.GetOrganizationO365Settings(exchangeOrganization.Id);
                    if (organization != null 
                        && organization.TenantId.HasValue 
                        && !string.IsNullOrEmpty(organization.OrganizationAzureSettings?.SubscriptionId))
                    {
                        action(exchangeOrganization, package.PackageId, organization, msolService);
                    }
                }
            }
        }

        internal static UserInfoInternal GetUser(int userId)
        {
            var user = UserController.GetUser(userId);  

            // The && binds tighter than ||, so a missing user always throws. A user with the User
            // role throws unless the effective user id is 1: a User-role account viewed by
            // effective user 5 throws, while the same account viewed by effective user 1 is
            // returned.
            if (user == null || user.Role == UserRole.User && SecurityContext.User.EffectiveUserId != 1)
            {
                throw new AccessViolationException("There are no permissions for access");
            }

            return user;
        }

        internal static void RepeatingRunAttempts(int maxAttempts, int delayBetweenAttemptsInMs, Action action)
        {
            // Thin wrapper that lets callers in this class reach the shared retry helper.
            Utils.RepeatingRunAttempts(maxAttempts, delayBetweenAttemptsInMs, action);
        }

        internal static MicrosoftOnlineServices GetMicrosoftOnlineService(out OrganizationO365Settings o365Settings, int itemId)
        {
            // The cast gives access to PackageId, which is used to locate the package's Microsoft
            // Online service.
            var organization = (TalleRex.Providers.ServiceProviderItem)OrganizationController.GetOrganization(itemId, false);
            if (organization == null)
            {
                throw new ApplicationException("Organization not found");
            }

            o365Settings = GetO365SettingsWithDecryptedPassword(itemId);
            // An organization without O365 settings is reported the same way as a missing
            // organization.
            if (o365Settings == null)
            {
                throw new ApplicationException("Organization O365 settings not found");
            }
            var msolServiceId = MicrosoftOnlineServicesController.GetMosServiceId(organization.PackageId);
            // Returns null when the package has no service. The out parameter still carries
            // decrypted settings in that case, so callers must check the return value separately.
            return msolServiceId > 0 ? MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(msolServiceId, itemId) : null;
        }
    }
}
