/*
 * Plain data shapes for an organization's hosted-solution settings, chiefly the Microsoft 365
 * tenant settings, which can be carried as XML text keyed by a settings name.
 * OrganizationSettingsEntity pairs an item id with such a name and its XML, and the
 * OrganizationSettings constants supply the names. The settings classes expose public read/write
 * properties, so XmlSerializer can round-trip them. Members marked XmlIgnore, or that only have a
 * getter, stay out of that XML. The only real logic is in the bulk token type, which decides
 * whether a token string starts with a short numeric version prefix.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace TalleRex.Providers.Base.HostedSolution
{
    /// <summary>
    /// Class OrganizationO365Settings.
    /// </summary>
    public class OrganizationO365Settings
    {
        public Guid? TenantId { get; set; }
        public bool? IsExternalTenant { get; set; }
        /// <summary>
        /// Non-nullable view of IsExternalTenant in which a missing value reads as false, so null
        /// and an explicit false look the same here. With only a getter, XmlSerializer leaves it
        /// out, and it is always recomputed from IsExternalTenant.
        /// </summary>
        public bool IsExternalTenantBool
        {
            get
            {
                if (IsExternalTenant != null)
                {
                    return IsExternalTenant.Value;
                }

                return false;
            }
        }
        public string Username { get; set; }

        public int AdminServiceLevel
        {
            get; set;
        }


        public int AdminLocationId
        {
            get; set;
        }

        public bool SyncPasswords { get; set; }

        public bool SyncImmutableId { get; set; }

        public bool FullQuotaSubscription { get; set; }

        public bool EnableMissingUsersNotifications { get; set; }

        public string EmailAddressesToNotify { get; set; }

        public bool ExcludeFromServerAdminReport { get; set; }
        public bool DisableMissingUsersAutoImport { get; set; }
        public OrganizationAzureSettings OrganizationAzureSettings { get; set; }
        public string TenantDefaultDomain { get; set; }

        public bool NotDisableExchangeOnlineWhenExchangeOnPrimiseExists { get; set; }
        public bool AADUsersImportPending { get; set; }
        public bool BatchSyncUsersWithO365Pending { get; set; }

        public string GuestUsersRedirectPage { get; set; }

        [Common.SecretField]
        public string RefreshToken { get; set; }

        public bool OrganizationIsAlreadyEnabledForCustomization { get; set; }
        public string TenantApplicationClientId { get; set; }

        public bool SyncAdministrativeUnits { get; set; }
        public bool NewCommerceMigrationInProcess { get; set; }

        public bool ChangingAzureSubscriptionFriendlyNameInProgress { get; set; }

        public bool SuspendingAzurePlanAfterCancelInProgress { get; set; }
        public bool EnableExchangeOnline { get; set; }
        public bool EnableTeams { get; set; }
        public bool EnableSharepointOnline { get; set; }
        public bool FederatedDomain { get; set; }
        public bool InstallTelrivanForAllUsers { get; set; }
        public bool InstallTelrivanForNewUsers { get; set; }
        public bool ConsentTelrivanAppForAllUsers { get; set; }

        public bool CreatingCustomerInProgress { get; set; }

        public bool CustomerDeniesGdap { get; set; }

        /// <summary>
        /// Nullable, unlike the plain flags around it, so it can hold a third, unset state besides
        /// true and false.
        /// </summary>
        public bool? GdapRelationshipsPolicyMatched { get; set; }

        public bool EntraIdDeviceSyncDisabled { get; set; }

        public bool IsTenantOnPremiseSyncEnabled { get; set; }

        public bool AppPermissionsReadOnly { get; set; }

        public bool AppPermissionsAllowUserManagement { get; set; }

        /// <summary>
        /// This property is not used but will remain in the object to avoid any deserialization problems.
        /// </summary>
        [Obsolete("Should be removed in future versions.")]
        public bool BatchAssignOrChangeLicensesPending { get; set; }
        /// <summary>
        /// Has no initializer, so it stays null until assigned; readers must check for null before
        /// touching the token.
        /// </summary>
        public OrganizationO365SettingsAzureBulkToken AzureBulkToken { get; set; }
        public string DefaultGdapPolicyName { get; set; }

        /// <summary>
        /// An explicit public parameterless constructor, which XmlSerializer needs to create the
        /// object when reading XML.
        /// </summary>
        public OrganizationO365Settings()
        {
        }

        // The tenant application (API client) that TalleRex.Providers.MicrosoftOnline's Graph and Partner Center clients sign in with, that the portal's
        // O365 settings page registers (O365RegisterNewApiClient) and the licenses control checks.
        public Guid? ClientId { get; set; }
        [Common.SecretField]
        public string ClientSecret { get; set; }
        // The tenant admin's password, which TalleRex.Portal.Modules's O365 settings page records on creating the tenant and reads when none is typed.
        public string Password { get; set; }
    }


    /// <summary>
    /// Class OrganizationO365SettingsOldVersion.
    /// </summary>
    public class OrganizationO365SettingsOldVersion
    {
        /// <summary>
        /// Holds only the Azure settings in their older type; when this class is deserialized,
        /// XmlSerializer skips any other elements in the same XML.
        /// </summary>
        public OrganizationAzureSettingsOldVersion OrganizationAzureSettings { get; set; }
    }

    /// <summary>
    /// Bulk access token with its expiry and user. The token and the version-prefix flag are worked
    /// out together in TokenHasVersionPrefix.
    /// </summary>
    public class OrganizationO365SettingsAzureBulkToken
    {
        /// <summary>
        /// Backing value for TokenHasVersionPrefix, read only while Token is null or empty.
        /// </summary>
        private bool? _tokenHasVersionPrefix;

        [Common.SecretField]
        public string Token { get; set; }

        /// <summary>
        /// This flag signals to the operation that updates the stored token to keep the current one in storage
        /// </summary>
        [XmlIgnore]
        public bool UseExistingToken { get; set; }

        [XmlIgnore]
        public bool TokenHasVersionPrefix
        {
            // Once Token has text, the answer comes from the token itself and any value set
            // earlier is ignored. With no token, it returns the last value set, or false if none
            // was set.
            get
            {
                if (!string.IsNullOrEmpty(Token))
                    return HasVersionPrefix(Token);
                return _tokenHasVersionPrefix.GetValueOrDefault();
            }
            set => _tokenHasVersionPrefix = value;
        }

        /// <summary>
        /// Static, so callers can test a raw token string before storing it in an instance.
        /// </summary>
        public static bool HasVersionPrefix(string token)
        {
            if (string.IsNullOrEmpty(token))
                return false;

            int dotIndex = token.IndexOf('.');
            // Needs the first dot at position 1 to 3 and the text before it accepted by
            // int.TryParse. For "12.abc" the dot is at 2 and "12" parses, so true. ".abc" (dot at
            // 0), "1234.x" (dot at 4) and "ab.c" ("ab" fails to parse) all give false. A token
            // with no dot has index -1 and also gives false.
            return dotIndex > 0 && dotIndex <= 3 && int.TryParse(token.Substring(0, dotIndex), out _);
        }

        /// <summary>
        /// Non-nullable, so an unset expiry reads as DateTime.MinValue, not null.
        /// </summary>
        public DateTime ExpirationDate { get; set; }

        public string PackageUserUpn { get; set; }
    }

    /// <summary>
    /// Small set of tenant fields. Here IsExternalTenantBool is a plain settable bool, unlike the
    /// computed property of the same name in OrganizationO365Settings.
    /// </summary>
    public class OrganizationO365TenantInfo
    {
        public Guid? TenantId { get; set; }
        public string AzurePlanId { get; set; }
        public string TenantApplicationClientId { get; set; }
        public bool IsExternalTenantBool { get; set; }
        public bool AppPermissionsReadOnly { get; set; }

        public bool AppPermissionsAllowUserManagement { get; set; }
    }

    /// <summary>
    /// OrganizationSettings class.
    /// </summary>
    public class OrganizationSettings
    {
        /// <summary>
        /// PasswordSettings.
        /// </summary>
        public const string PasswordSettings = "PasswordSettings";

        /// <summary>
        /// GeneralSettings.
        /// </summary>
        public const string GeneralSettings = "GeneralSettings";

        /// <summary>
        /// O365Settings.
        /// </summary>
        public const string O365Settings = "O365Settings";

        /// <summary>
        /// GdapSettings resource type key.
        /// </summary>
        public const string GdapSettings = "GDAPSettings";

        public const string WindowsAgentUserlessKey = @"WindowsAgentUserlessKey";

        public const string WindowsAgentIntuneDeploySettings = @"WindowsAgentIntuneDeploySettings";

        public const string EmailSignatureSettings = @"EmailSignatureSettings";

        public const string AzureSecuritySettings = @"AzureSecuritySettings";

        public const string Microsoft365SecuritySettings = @"Microsoft365SecuritySettings";

        /// <summary>
        /// Declared static readonly, not const, so it can't appear in switch case labels or
        /// attribute arguments the way the other names can.
        /// </summary>
        public static readonly string EmailDisclaimerSettings = "EmailDisclaimerSettings";

        public const string M365BackupProtectionSnapshot = @"M365BackupProtectionSnapshot";

        public const string M365BackupTakeoverProgress = @"M365BackupTakeoverProgress";

        public const string AzureSuspendRecord = "AzureSuspendRecord";
    }

    /// <summary>
    /// One stored settings record: the item it belongs to, a settings name such as an
    /// OrganizationSettings constant, and the serialized XML text.
    /// </summary>
    public class OrganizationSettingsEntity
    {
        public int ItemId { get; set; }
        public string SettingsName { get; set; }
        public string Xml { get; set; }
    }
}
