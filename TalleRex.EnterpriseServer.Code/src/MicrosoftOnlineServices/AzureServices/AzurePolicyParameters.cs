/*
 * Loads one user's settings stored under the AZURE_POLICY key through an IUserController and wraps
 * them in an AzurePolicy object. Each public property then forwards to that object. The object is
 * built once per instance, inside a constructor. Callers choose between the cached lookup, which
 * the two-argument constructor and Inst use, and the uncached lookup, reached by passing withCache
 * false. No member reloads settings afterwards, so getting fresh values means creating a new
 * instance.
 */
using TalleRex.EnterpriseServer.Code.Users;
using AzurePolicy = TalleRex.EnterpriseServer.Base.Azure.AzurePolicy;
using CloudSolutionPartnerType = TalleRex.EnterpriseServer.Base.Azure.CloudSolutionPartnerType;
using SubscriptionType = TalleRex.EnterpriseServer.Base.Azure.SubscriptionType;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Base;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices
{
    /// <summary>
    /// Read-only view over the customer's cloud policy settings; every property forwards to the
    /// AzurePolicy built once in the constructor, so values never change after construction.
    /// </summary>
    public class AzurePolicyParameters
    {
        /// <summary>
        /// Assigned only in the constructors and readonly, so each instance keeps the policy object
        /// it was built with for its whole life.
        /// </summary>
        private readonly AzurePolicy _azurePolicy;

        /// <summary>
        /// Reads the policy settings through the user controller's cached lookup; throws
        /// ArgumentNullException when userController is null.
        /// </summary>
        public AzurePolicyParameters(int userId, IUserController userController)
        {
            ArgumentNullException.ThrowIfNull(userController, nameof(userController));

            // userId is passed through unchecked. How an unknown or non-positive id is handled is
            // left to the controller.
            var settings = userController.GetUserSettings(userId, UserSettings.AZURE_POLICY);
            // Turning the raw settings into typed values is left entirely to AzurePolicy. This
            // class adds no parsing, defaults or validation.
            _azurePolicy = new AzurePolicy(settings);
        }

        /// <summary>
        /// withCache false reads the settings through GetUserSettingsWithoutCache, for callers that
        /// need values changed since the cache was filled.
        /// </summary>
        public AzurePolicyParameters(int userId, IUserController userController, bool withCache)
        {
            ArgumentNullException.ThrowIfNull(userController, nameof(userController));

            // withCache true takes the same path as the two-argument constructor. For example, new
            // AzurePolicyParameters(7, c, true) reads the same settings as new
            // AzurePolicyParameters(7, c).
            var settings = withCache 
                ? userController.GetUserSettings(userId, UserSettings.AZURE_POLICY) 
                : userController.GetUserSettingsWithoutCache(userId, UserSettings.AZURE_POLICY);

            _azurePolicy = new AzurePolicy(settings);
        }

        /// <summary>
        /// Every property is expression-bodied and reads _azurePolicy on each access. Whatever
        /// AzurePolicy returns for an absent or malformed setting reaches the caller unchanged.
        /// </summary>
        public int AzureBillingPeriodStartDay => _azurePolicy.AzureBillingPeriodStartDay;
        public int DefaultBudget => _azurePolicy.DefaultBudget;
        public string DefaultAdminName => _azurePolicy.DefaultAdminName;
        public double SystemwideLimitPolicy => _azurePolicy.SystemwideLimitPolicy;
        public double WarningPercentage => _azurePolicy.WarningPercentage;
        public int AzureBudgetExceedAlert => _azurePolicy.AzureBudgetExceedAlert;
        public int AzureBudgetWarningAlert => _azurePolicy.AzureBudgetWarningAlert;
        public bool CollectAdditionalSubscriptions => _azurePolicy.CollectAdditionalSubscriptions;
        public CloudSolutionPartnerType PartnerType => _azurePolicy.PartnerType;
        public SubscriptionType SubscriptionType => _azurePolicy.SubscriptionType;
        public int BillingPeriodEndOffset => _azurePolicy.BillingPeriodEndOffset;
        public string PartnerApplicationClientId => _azurePolicy.PartnerApplicationClientId;
        /// <summary>
        /// Secret values, together with ApiAuthRefreshToken below, are handed out as the strings
        /// AzurePolicy holds. No masking happens at this layer, so avoid logging these properties.
        /// </summary>
        public string PartnerApplicationClientSecret => _azurePolicy.PartnerApplicationClientSecret;
        public string PartnerApplicationName => _azurePolicy.PartnerApplicationName;
        public string ApiAuthRefreshToken => _azurePolicy.ApiAuthRefreshToken;
        public string PartnerId => _azurePolicy.PartnerId;
        public string PartnerInvitationLink => _azurePolicy.PartnerInvitationLink;
        public int DaysBeforeTenantCredentialsExpire => _azurePolicy.DaysBeforeTenantCredentialsExpire;
        public bool SyncAdministrativeUnits => _azurePolicy.SyncAdministrativeUnits;
        public string MsolDefaultDomain => _azurePolicy.MsolDefaultDomain;
        public string PartnerNativeClientId => _azurePolicy.PartnerNativeClientId;
        public string PartnerUserName => _azurePolicy.PartnerUserName;
        public string AzureCurrency => _azurePolicy.AzureCurrency;
        public string AzureRegion => _azurePolicy.AzureRegion;
        /// <summary>
        /// The Aip properties are read-only here. Changing them requires writing the user settings
        /// through other code and then building a new instance.
        /// </summary>
        public string AipLabelId => _azurePolicy.AipLabelId;
        public string AipTenantId => _azurePolicy.AipTenantId;
        public string AipClientId => _azurePolicy.AipClientId;
        public string AipAccountName => _azurePolicy.AipAccountName;
        public string AipAppDisplayName => _azurePolicy.AipAppDisplayName;
        public bool AipEnabled => _azurePolicy.AipEnabled;
        public bool AzureDeviceLogAnalyticsEnabled => _azurePolicy.AzureDeviceLogAnalyticsEnabled;
        public bool AzureSyncSentinelWatchLists => _azurePolicy.AzureSyncSentinelWatchLists;
        public string AzureSyncSentinelWatchListsTenantsSelectedValue => _azurePolicy.AzureSyncSentinelWatchListsTenantsSelectedValue;
        public string AzureSyncSentinelWatchListsWorkspaceId => _azurePolicy.AzureSyncSentinelWatchListsWorkspaceId;
        public int DefaultMsolServiceId => _azurePolicy.DefaultMsolServiceId;

        /// <summary>
        /// Shorthand for the cached constructor.
        /// </summary>
        public static AzurePolicyParameters Inst(int userId, IUserController userController)
        {
            // Always goes through the cached constructor. A caller that needs values written since
            // the cache was filled must use the three-argument constructor with withCache false.
            return new AzurePolicyParameters(userId, userController);
        }
    }
}
