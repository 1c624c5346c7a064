using System.Globalization;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Base.Azure
{
    /// <summary>
    /// The "AzurePolicy" user settings. AzureBillingPolicy is one ';'-separated list read by
    /// position, as the billing policy editor writes it: 0 billing start day, 1 default budget,
    /// 2 usage formula, 3 systemwide limit, 4 warning percentage, 5 admin name, 6 budget exceed
    /// alert, 7 budget warning alert, 8 partner type, 9 collect additional subscriptions,
    /// 10 subscription type, 11 credit interval. The other values are settings of their own.
    /// </summary>
    public class AzurePolicy
    {
        private readonly UserSettings _settings;
        private readonly string[] _billing;

        public AzurePolicy(UserSettings settings)
        {
            _settings = settings ?? new UserSettings();
            // Empty entries are kept, so a blank field does not shift the ones after it.
            _billing = _settings.GetStringArray(UserSettings.AZURE_BILLING_POLICY, ';');
        }

        private string Billing(int index) => index < _billing.Length ? _billing[index] : null;

        private int BillingInt(int index) => int.TryParse(Billing(index), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : 0;

        private double BillingDouble(int index) =>
            double.TryParse(Billing(index)?.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : 0;

        private bool Flag(string settingName) => bool.TryParse(_settings[settingName], out bool value) && value;

        private int Int(string settingName) => int.TryParse(_settings[settingName], NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : 0;

        public int AzureBillingPeriodStartDay => BillingInt(0);
        public int DefaultBudget => BillingInt(1);
        public double SystemwideLimitPolicy => BillingDouble(3);
        public double WarningPercentage => BillingDouble(4);
        public string DefaultAdminName => Billing(5);
        public int AzureBudgetExceedAlert => BillingInt(6);
        public int AzureBudgetWarningAlert => BillingInt(7);
        public CloudSolutionPartnerType PartnerType => (CloudSolutionPartnerType)BillingInt(8);
        public bool CollectAdditionalSubscriptions => bool.TryParse(Billing(9), out bool value) && value;
        public SubscriptionType SubscriptionType => (SubscriptionType)BillingInt(10);
        public int BillingPeriodEndOffset => Int("BillingPeriodEndOffset");

        public string PartnerApplicationClientId => _settings[UserSettings.AZURE_AUTHORIZE_POLICY_CYNEDEX_APP_CLIENT_ID];
        public string PartnerApplicationClientSecret => _settings[UserSettings.AZURE_AUTHORIZE_POLICY_CYNEDEX_APP_CLIENT_SECRET];
        public string PartnerApplicationName => _settings[UserSettings.AZURE_AUTHORIZE_POLICY_CYNEDEX_APP_NAME];
        public string ApiAuthRefreshToken => _settings[UserSettings.AZURE_AUTHORIZE_POLICY_PARTNER_CENTER_REFRESH_TOKEN];
        public string PartnerId => _settings[UserSettings.AZURE_AUTHORIZE_POLICY_PARTNER_ID];
        public string PartnerInvitationLink => _settings[UserSettings.AZURE_PARTNER_INVITATION_LINK];
        public int DaysBeforeTenantCredentialsExpire => Int(UserSettings.AZURE_AUTHORIZE_POLICY_DAYS_BEFORE_CREDENTIALS_EXPIRE);
        public bool SyncAdministrativeUnits => Flag(UserSettings.AZURE_SYNC_ADMINISTRATIVE_UNITS);
        public string MsolDefaultDomain => _settings["MsolDefaultDomain"];
        public string PartnerNativeClientId => _settings["PartnerNativeClientId"];
        public string PartnerUserName => _settings["PartnerUserName"];
        public string AzureCurrency => _settings["AzureCurrency"];
        public string AzureRegion => _settings["AzureRegion"];
        public string AipLabelId => _settings["AipLabelId"];
        public string AipTenantId => _settings[UserSettings.AIP_TENANT_ID];
        public string AipClientId => _settings[UserSettings.AIP_APP_CLIENT_ID];
        public string AipAccountName => _settings[UserSettings.AIP_ACCOUNT_NAME];
        public string AipAppDisplayName => _settings[UserSettings.AIP_APP_DISPLAY_NAME];
        public bool AipEnabled => Flag(UserSettings.AIP_ENABLED);
        public bool AzureDeviceLogAnalyticsEnabled => Flag(UserSettings.AZURE_DEVICE_LOG_ANALYTICS_ENABLED);
        public bool AzureSyncSentinelWatchLists => Flag(UserSettings.AZURE_POLICY_SYNC_SENTINEL_WATCHLISTS);
        public string AzureSyncSentinelWatchListsTenantsSelectedValue => _settings[UserSettings.AZURE_POLICY_SYNC_SENTINEL_WATCHLISTS_TENANT_ID];
        public string AzureSyncSentinelWatchListsWorkspaceId => _settings[UserSettings.AZURE_POLICY_SYNC_SENTINEL_WATCHLISTS_WORKSPACE_ID];
        public int DefaultMsolServiceId => Int("DefaultMsolServiceId");
    }
}
