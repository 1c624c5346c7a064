using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data.Entity;

namespace TalleRex.EnterpriseServer.Code.Users;

// User settings: reading with and without inheritance or cache, writing, and the global policies
// of the administrator (user 1).
public partial class UserController
{
    private static readonly TimeSpan UserSettingsCacheLifetime = TimeSpan.FromMinutes(5);

    // The one-flag settings group marking a user who was sent an invitation.
    private const string UserInvitationSentSetting = "UserInvitationSent";

    public object GetUserSettings(int adminId, object eXTERNAL_LOGIN_SETTINGS)
    {
        return GetUserSettings(adminId, Convert.ToString(eXTERNAL_LOGIN_SETTINGS));
    }

    public UserSettings GetUserSettings(int userId, string settingsName)
    {
        return GetUserSettings(_securityContext.User.UserId, userId, settingsName);
    }

    public UserSettings GetUserSettingsWithoutCache(int userId, string settingsName)
    {
        return GetUserSettings(_securityContext.User.UserId, userId, settingsName);
    }

    public UserSettings GetUserHostSettings(int userId, string settingsName)
    {
        // The settings a customer's host (its owner) holds: a peer's host is its owner's owner.
        UserInfoInternal user = GetUserInternally(userId);
        if (user == null)
            return null;

        int hostId = user.IsPeer ? GetUserOwnerById(user.OwnerId) ?? user.OwnerId : user.OwnerId;
        return GetUserSettings(hostId > 0 ? hostId : userId, settingsName);
    }

    public UserSettings GetUserSettingsBehalfOfUser(int userId, string settingsName)
    {
        return GetUserSettings(userId, userId, settingsName);
    }

    public UserSettings GetUserSettingsNotInherited(int userId, string settingsName)
    {
        return GetUserSettingsWithoutInheritance(userId, settingsName);
    }

    public UserSettings GetUserSettingsWithoutInheritance(int userId, string settingsName)
    {
        UserSettings settings = GetUserSettings(userId, userId, settingsName);
        if (settings.UserId != userId)
        {
            settings = new UserSettings { UserId = userId, SettingsName = settingsName };
        }

        return settings;
    }

    public UserSettings GetUserSettings(int securityContextUserId, int userId, string settingsName)
    {
        var settings = new UserSettings { UserId = userId, SettingsName = settingsName };
        bool needUpdate = false;

        using (IDataReader reader = _dataProvider.GetUserSettings(securityContextUserId, userId, settingsName))
        {
            while (reader.Read())
            {
                settings.UserId = (int)reader["UserID"];

                string value = reader["PropertyValue"] as string;
                string name = (string)reader["PropertyName"];

                if (settings.IsEncrypted(name))
                {
                    if (CryptoUtils.TryDecryptStored(value, _systemController.Value, out string decrypted) && decrypted != null)
                    {
                        value = decrypted;
                    }
                    else if (!string.IsNullOrEmpty(value))
                    {
                        // A value that does not decrypt is a plain one of the older form; it is
                        // written back encrypted.
                        needUpdate = true;
                    }
                }

                settings[name] = value;
            }
        }

        if (needUpdate && settings.UserId == userId)
        {
            UpdateUserSettings(settings);
        }

        return settings;
    }

    public UserSettings GetUserSettingsBehalfOfUserWithCache(int userId, string settingsName)
    {
        return _memoryCache.GetOrCreate(CacheKeys.GetUserSettingsKey(userId, settingsName), entry =>
        {
            entry.AbsoluteExpirationRelativeToNow = UserSettingsCacheLifetime;
            return GetUserSettingsBehalfOfUser(userId, settingsName);
        });
    }

    public void ClearUserSettingsCache(int userId, string settingsName)
    {
        _memoryCache.Remove(CacheKeys.GetUserSettingsKey(userId, settingsName));
    }

    public int UpdateUserSettings(UserSettings settings)
    {
        UserInfo user = GetUserInternally(settings.UserId);

        using (_taskManager.StartTask(UserTaskSource, "UPDATE_SETTINGS", user.Username, user.UserId))
        {
            try
            {
                // Stored secrets the caller did not send again stay as they are.
                if (settings.WantsExistingSecrets())
                {
                    UserSettings existing = GetUserSettingsWithoutInheritance(settings.UserId, settings.SettingsName);
                    if (settings.KeptSecretsWithChangedTarget(existing).Length > 0)
                        return -3951;

                    if (settings.KeepsUnreadableSecret(existing))
                        return -3950;

                    settings.KeepExistingSecrets(existing);
                }

                XmlDocument doc = new XmlDocument();
                XmlElement nodeProperties = doc.CreateElement("properties");

                foreach (string[] pair in settings.SettingsArray ?? new string[0][])
                {
                    XmlElement nodeProperty = doc.CreateElement("property");
                    string name = pair[0];
                    string value = pair[1];
                    nodeProperty.SetAttribute("name", name);
                    nodeProperty.SetAttribute("value", settings.IsEncrypted(name) ? CryptoUtils.Encrypt(value, _systemController.Value) : value);
                    nodeProperties.AppendChild(nodeProperty);
                }

                int taskId = 0;

                // A changed organization password policy is carried to the Microsoft 365 tenants
                // by a one-off task of the system space (MosO365PasswordPolicySyncTask).
                string mailboxPasswordPolicy = settings[UserSettings.HOSTED_ORGANIZATION_PASSWORD_POLICY];
                if (settings.SettingsName == UserSettings.EXCHANGE_POLICY && !string.IsNullOrEmpty(mailboxPasswordPolicy))
                {
                    var passwordSettings = Helpers.OrganizationPasswordSettingsHelper.ParseFromString(mailboxPasswordPolicy);
                    taskId = _schedulerController.Value.CreateOneTimeTask(SystemPackageId, "SCHEDULE_TASK_MOS_O365_PASSWORD_POLICY_SYNC", "Mos O365 password policy sync", new[]
                    {
                        new ScheduleTaskParameterInfo { DataType = ScheduleTaskParameterType.Integer, ParameterId = "ITEM_ID", ParameterValue = "-1" },
                        new ScheduleTaskParameterInfo { DataType = ScheduleTaskParameterType.Integer, ParameterId = "NOTIFICATION_DAYS", ParameterValue = passwordSettings.NotificationDays.ToString(CultureInfo.InvariantCulture) },
                        new ScheduleTaskParameterInfo { DataType = ScheduleTaskParameterType.Integer, ParameterId = "VALIDITY_PERIOD", ParameterValue = passwordSettings.MaxPasswordAge.ToString(CultureInfo.InvariantCulture) }
                    });

                    if (taskId < 0)
                    {
                        _taskManager.WriteError($"Error code: {taskId}");
                    }
                }

                if (settings.SettingsName == UserSettings.ECOMMERCE_POLICY)
                {
                    _ecommerceController.Value.UpdateTasks();
                }

                _dataProvider.UpdateUserSettings(_securityContext.User.UserId, settings.UserId, settings.SettingsName, nodeProperties.OuterXml);
                ClearUserSettingsCache(settings.UserId, settings.SettingsName);

                return taskId;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public bool IsPolicyEnabled(int userId, string policyName, string policyEnabledName)
    {
        UserSettings settings = GetUserSettings(userId, policyName);
        return settings != null && settings.GetBoolOrDefault(policyEnabledName, false);
    }

    public string GetLogotypeImageData()
    {
        return GetUserSettings(SecurityContext.AdminId, UserSettings.BRANDING_POLICY)[UserSettings.BRANDING_POLICY_LOGO_IMAGEDATA];
    }

    public string GetBrandingCompanyName()
    {
        return GetUserSettingsBehalfOfUser(SecurityContext.AdminId, UserSettings.BRANDING_POLICY)[UserSettings.BRANDING_POLICY_COMPANY_NAME];
    }

    public string GetBrandingPoweredBy()
    {
        return GetUserSettingsBehalfOfUser(SecurityContext.AdminId, UserSettings.BRANDING_POLICY)[UserSettings.BRANDING_POLICY_POWERED_BY_TEXT];
    }

    public UserSettings GetAdminUserAutomationIntegrationPolicy()
    {
        return GetUserSettingsBehalfOfUser(SecurityContext.AdminId, UserSettings.USER_AUTOMATION_INTEGRATION_POLICY).WithSecretsHidden();
    }

    public UserSettings GetAdminExchangePolicy()
    {
        return GetUserSettingsBehalfOfUser(SecurityContext.AdminId, UserSettings.EXCHANGE_POLICY).WithSecretsHidden();
    }

    public PublicGlobalConnectWisePolicy GetAdminConnectWisePolicy()
    {
        return PublicGlobalConnectWisePolicy.FromUserSettings(GetUserSettingsBehalfOfUser(SecurityContext.AdminId, UserSettings.CONNECT_WISE_POLICY));
    }

    public UserSettings GetAdminGlobalExchangeOnlineSecurityPolicy()
    {
        return GetUserSettingsBehalfOfUser(SecurityContext.AdminId, UserSettings.GLOBAL_EXCHANGE_ONLINE_SECURITY_POLICY).WithSecretsHidden();
    }

    public UserSettings GetAdminSecurityCompliancePolicy()
    {
        return GetUserSettingsBehalfOfUser(SecurityContext.AdminId, UserSettings.SECURITY_COMPLIANCE_POLICY).WithSecretsHidden();
    }

    public UserSettings GetAdminAzureBackupReportPolicy()
    {
        return GetUserSettingsBehalfOfUser(SecurityContext.AdminId, UserSettings.AZURE_BACKUP_REPORT_POLICY).WithSecretsHidden();
    }

    public UserSettings GetAuthorizerOwnerPolicy()
    {
        // The authorizer policy of the caller's own account (a peer's is its owner's).
        return GetUserSettings(_securityContext.User.EffectiveUserId, UserSettings.AUTHORIZER_POLICY);
    }

    public Task<bool> HidePoliciesMenuForResellersAsync()
    {
        return Task.FromResult(GetResellerPolicyFlag(UserSettings.TALLEREX_RESELLER_POLICY_HIDE_POLICIES_MENU_FOR_RESELLERS));
    }

    public Task<bool> IsHostingPlansHiddenForResellersAsync()
    {
        return Task.FromResult(GetResellerPolicyFlag(UserSettings.TALLEREX_RESELLER_POLICY_HIDE_HOSTING_PLANS_FOR_RESELLERS));
    }

    public Task<bool> IsPeerRolesHiddenForResellersAsync()
    {
        return Task.FromResult(IsPeerRolesHiddenForResellers());
    }

    public bool IsPeerRolesHiddenForResellers()
    {
        return GetResellerPolicyFlag(UserSettings.TALLEREX_RESELLER_POLICY_HIDE_PEER_ROLES_FOR_RESELLERS);
    }

    public Task<bool> IsHostingAddOnsHiddenForResellersAsync()
    {
        return Task.FromResult(GetResellerPolicyFlag(UserSettings.TALLEREX_RESELLER_POLICY_HIDE_HOSTING_ADDONS_FOR_RESELLERS));
    }

    public Task<bool> IsSpaceAddOnsQuotaOverrideHiddenForResellersAsync()
    {
        return Task.FromResult(GetResellerPolicyFlag(UserSettings.TALLEREX_RESELLER_POLICY_HIDE_SPACE_ADDONS_QUOTA_OVERRIDE_FOR_RESELLERS));
    }

    public Task<bool> IsListChildCustomersInParentCustomerListsAsync()
    {
        return Task.FromResult(GetResellerPolicyFlag(UserSettings.TALLEREX_RESELLER_POLICY_LIST_CHILD_CUSTOMERS_IN_PARENT_CUSTOMER_LISTS));
    }

    public Task<bool> IsMsSqlWebsiteApplicationPoolUsersEnabledAsync()
    {
        // The administrator's database policy (TalleRex.EnterpriseServer.DataBase Migration4516 seeds it switched on).
        return Task.FromResult(GetUserSettingsBehalfOfUser(SecurityContext.AdminId, UserSettings.MSSQL_POLICY)
            .GetBoolOrDefault(UserSettings.DB_POLICY_ALLOW_WEBSITE_APP_POOL_USERS_AS_DATABASE_USERS, false));
    }

    public bool GetIsCustomerAllowedUnlockFtpUser(int userId)
    {
        return IsPolicyEnabled(userId, UserSettings.FTP_POLICY, UserSettings.FTP_POLICY_IS_CUSTOMER_ALLOWED_TO_UNLOCK_FTP_USER);
    }

    public SecurityCompliancePolicySettingsModel GetSecurityCompliancePolicySettingsInternal()
    {
        UserSettings s = GetUserSettingsBehalfOfUser(SecurityContext.AdminId, UserSettings.SECURITY_COMPLIANCE_POLICY);

        // No stored policy: callers go on with their own defaults.
        if (s?.SettingsArray == null || s.SettingsArray.Length == 0)
            return null;

        return new SecurityCompliancePolicySettingsModel
        {
            SendReportToCustomerAtDayOfWeek = int.TryParse(s[UserSettings.SECURITY_COMPLIANCE_POLICY_SEND_REPORT_TO_CUSTOMER_AT_DAY_OF_WEEK_KEY], out int day)
                ? day
                : UserSettings.SecurityCompliancePolicy_SendReportToCustomerAtDayOfWeek_DefaultValue,
            RecommendationsSeverityHighThreshold = ParseNullableDouble(s[UserSettings.SECURITY_COMPLIANCE_POLICY_RECOMMENDATIONS_SEVERITY_HIGH_THRESHOLD]),
            RecommendationsSeverityMediumThreshold = ParseNullableDouble(s[UserSettings.SECURITY_COMPLIANCE_POLICY_RECOMMENDATIONS_SEVERITY_MEDIUM_THRESHOLD]),
            RecommendationsSeverityLowThreshold = ParseNullableDouble(s[UserSettings.SECURITY_COMPLIANCE_POLICY_RECOMMENDATIONS_SEVERITY_LOW_THRESHOLD]),
            BaselineAutoRemediateEnabled = s.GetBoolOrDefault(UserSettings.SECURITY_COMPLIANCE_POLICY_BASELINE_AUTO_REMEDIATE_ENABLED, false),
            BaselineSafeLinksEnabled = s.GetBoolOrDefault(UserSettings.SECURITY_COMPLIANCE_POLICY_BASELINE_SAFE_LINKS_ENABLED, false),
            BaselineMfaEnforcedByConditionalAccess = s.GetBoolOrDefault(UserSettings.SECURITY_COMPLIANCE_POLICY_BASELINE_MFA_ENFORCED_BY_CONDITIONAL_ACCESS, false),
            BaselineDiagnosticSettingsEnabled = s.GetBoolOrDefault(UserSettings.SECURITY_COMPLIANCE_POLICY_BASELINE_DIAGNOSTIC_SETTINGS_ENABLED, false),
            BaselineUsersCanRegisterApplications = s.GetBoolOrDefault(UserSettings.SECURITY_COMPLIANCE_POLICY_BASELINE_USERS_CAN_REGISTER_APPLICATIONS, false),
            BaselineRestrictAccessToAzureADPortal = s.GetBoolOrDefault(UserSettings.SECURITY_COMPLIANCE_POLICY_BASELINE_RESTRICT_ACCESS_TO_AZURE_AD_PORTAL, false),
            BaselineRequireMfaAuthToJoinDevices = s.GetBoolOrDefault(UserSettings.SECURITY_COMPLIANCE_POLICY_BASELINE_REQUIRE_MFA_AUTH_TO_JOIN_DEVICES, false),
            BaselineAzureAdLicense = s[UserSettings.SECURITY_COMPLIANCE_POLICY_BASELINE_AZURE_AD_LICENSE],
            BaselineBlockLegacyAuthenticationEnabled = s.GetBoolOrDefault(UserSettings.SECURITY_COMPLIANCE_POLICY_BASELINE_BLOCK_LEGACY_AUTHENTICATION_ENABLED, false),
            BaselineSpamFilteringEnabled = s.GetBoolOrDefault(UserSettings.SECURITY_COMPLIANCE_POLICY_BASELINE_SPAM_FILTERING_ENABLED, false),
            BaselineIntuneMdmUserScope = s[nameof(SecurityCompliancePolicySettingsModel.BaselineIntuneMdmUserScope)],
            BaselineUnifiedAuditLogEnabled = s.GetBoolOrDefault(UserSettings.SECURITY_COMPLIANCE_POLICY_BASELINE_UNIFIED_AUDIT_LOG_ENABLED, UserSettings.SecurityCompliancePolicy_BaselineUnifiedAuditLogEnabled_DefaultValue),
            BaselineUnifiedAuditLogMinimumDays = int.TryParse(s[UserSettings.SECURITY_COMPLIANCE_POLICY_BASELINE_UNIFIED_AUDIT_LOG_MINIMUM_DAYS], out int days)
                ? days
                : UserSettings.SecurityCompliancePolicy_BaselineUnifiedAuditLogMinimumDays_DefaultValue,
            BaselineUserConsentSettings = Enum.TryParse(s[UserSettings.SECURITY_COMPLIANCE_POLICY_BASELINE_USER_CONSENT_SETTINGS], true, out AuthorizationPolicyUserConsent consent)
                ? consent
                : UserSettings.SecurityCompliancePolicy_BaselineUserConsentSettings_DefaultValue,
            BaselineStandardProtectionEnabled = s.GetBoolOrDefault(UserSettings.SECURITY_COMPLIANCE_POLICY_BASELINE_STANDARD_PROTECTION_ENABLED, UserSettings.SecurityCompliancePolicy_BaselineStandardProtectionEnabled_DefaultValue),
            EnforceMfaForEntraIdFreeUsers = s.GetBoolOrDefault(UserSettings.SECURITY_COMPLIANCE_POLICY_ENFORCE_MFA_FOR_ENTRA_ID_FREE_USERS, false),
            IncludeEntraIdFreeUsersInMfaConditionalAccess = bool.TryParse(s[UserSettings.SECURITY_COMPLIANCE_POLICY_INCLUDE_ENTRA_ID_FREE_USERS_IN_MFA_CONDITIONAL_ACCESS], out bool include) ? include : null,
            EnforceMfaForEntraIdGuestUsers = s.GetBoolOrDefault(UserSettings.SECURITY_COMPLIANCE_POLICY_ENFORCE_MFA_FOR_ENTRA_ID_GUEST_USERS, false),
            AiCustomerPostureAnalysisPrompt = string.IsNullOrWhiteSpace(s[UserSettings.SECURITY_COMPLIANCE_POLICY_AI_CUSTOMER_POSTURE_ANALYSIS_PROMPT])
                ? UserSettings.SecurityCompliancePolicy_AiCustomerPostureAnalysisPrompt_DefaultValue
                : s[UserSettings.SECURITY_COMPLIANCE_POLICY_AI_CUSTOMER_POSTURE_ANALYSIS_PROMPT],
            AiGlobalPortfolioSummaryPrompt = string.IsNullOrWhiteSpace(s[UserSettings.SECURITY_COMPLIANCE_POLICY_AI_GLOBAL_PORTFOLIO_SUMMARY_PROMPT])
                ? UserSettings.SecurityCompliancePolicy_AiGlobalPortfolioSummaryPrompt_DefaultValue
                : s[UserSettings.SECURITY_COMPLIANCE_POLICY_AI_GLOBAL_PORTFOLIO_SUMMARY_PROMPT]
        };
    }

    public bool GetIsUserEnforcedAuthorizationForSendingPasswords(int userId)
    {
        // Enforced by the password manager policy the account inherits (its own flag is read by
        // the caller).
        return IsPolicyEnabled(userId, UserSettings.AZURE_KEY_VAULT_POLICY, UserSettings.PASSWORD_MANAGER_REQUIRE_AUTHORIZATION_FOR_SENDING_PASSWORDS);
    }

    public bool GetRequireAuthorizationForNewTenantAdminPasswords(int userId)
    {
        return IsPolicyEnabled(userId, UserSettings.AZURE_KEY_VAULT_POLICY, UserSettings.PASSWORD_MANAGER_REQUIRE_AUTHORIZATION_FOR_NEW_TENANT_ADMIN_PASSWORDS);
    }

    public Task<IList<int>> GetUserIdsIncludedInEmployeeSlaReport()
    {
        return GetUserIdsWithFlagSetAsync(UserSettings.SHOW_ON_EMPLOYEE_SLA_REPORT);
    }

    public Task<IList<int>> GetUserIdsIncludedInEmployeeCheckInReportAsync()
    {
        return GetUserIdsWithFlagSetAsync(UserSettings.SHOW_ON_EMPLOYEE_CHECK_IN_REPORT);
    }

    public Task<IList<int>> GetUserIdsIncludedInServiceWatch()
    {
        return GetUserIdsWithFlagSetAsync(UserSettings.SHOW_ON_SERVICE_WATCH);
    }

    /// <summary>
    /// The users whose own one-flag settings group of this name holds "true" (the group is named
    /// as its only property, as CheckInOvertimeService reads it).
    /// </summary>
    private async Task<IList<int>> GetUserIdsWithFlagSetAsync(string settingName)
    {
        using EnterpriseServerContext db = _dbContextFactory.Create();
        var rows = await db.UserSettings.AsNoTracking()
            .Where(s => s.SettingsName == settingName && s.PropertyName == settingName)
            .Select(s => new { s.UserID, s.PropertyValue })
            .ToListAsync();

        return rows.Where(r => bool.TryParse(r.PropertyValue, out bool on) && on).Select(r => r.UserID).Distinct().ToList();
    }

    private bool GetResellerPolicyFlag(string flagName)
    {
        // The reseller policy of the administrator; an unset flag hides nothing.
        return GetUserSettingsBehalfOfUser(SecurityContext.AdminId, UserSettings.TALLEREX_RESELLER_ACCOUNT_PROFILE_POLICY)
            .GetBoolOrDefault(flagName, defaultValue: false);
    }

    private static double? ParseNullableDouble(string value)
    {
        return double.TryParse(value, global::System.Globalization.NumberStyles.Float, global::System.Globalization.CultureInfo.InvariantCulture, out double d) ? d : null;
    }

    private bool IsSetTempPasswordForPeer(int peerId)
    {
        return !string.IsNullOrEmpty(GetUserSettings(peerId, UserSettings.PEER_SET_TEMP_PASSWORD)[UserSettings.PEER_SET_TEMP_PASSWORD]);
    }

    private bool IsUserInvited(int userId)
    {
        return !string.IsNullOrEmpty(GetUserSettings(userId, UserInvitationSentSetting)[UserInvitationSentSetting]);
    }

    private void UpdatePeerPasswordSetting(int userId, string value)
    {
        UpdateOneFlagSetting(userId, UserSettings.PEER_SET_TEMP_PASSWORD, value);
    }

    private void UpdateUserInvitedSetting(int userId, string value)
    {
        UpdateOneFlagSetting(userId, UserInvitationSentSetting, value);
    }

    private void UpdateOneFlagSetting(int userId, string name, string value)
    {
        UserSettings setting = GetUserSettings(userId, name);
        if (setting?.SettingsArray == null)
        {
            setting = new UserSettings { UserId = userId, SettingsName = name };
        }

        setting.UserId = userId;
        setting[name] = value;
        UpdateUserSettings(setting);
    }
}
