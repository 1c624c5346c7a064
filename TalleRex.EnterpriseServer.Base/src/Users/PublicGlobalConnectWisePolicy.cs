/*
 * Builds a flat public view of a user's global ConnectWise ticket policy from UserSettings.
 * FromUserSettings reads each value by its setting key and converts it through the private
 * helpers. Strings fall back to empty, budget hours and the day count parse to nullable numbers in
 * invariant culture, and flags parse to bool with false as the default. The five incident priority
 * names come from UserSettings.GetTicketPriority instead. The parse helpers never throw on bad
 * text; a malformed value becomes null or false, so it looks the same as an unset one.
 */
using TalleRex.EnterpriseServer.Base.ConnectWise;
using System.Globalization;

namespace TalleRex.EnterpriseServer.Base.Users
{
    /// <summary>
    /// String properties start as empty strings, so an instance built directly has no null strings.
    /// Nullable numbers start null and flags start false until they are assigned.
    /// </summary>
    public class PublicGlobalConnectWisePolicy
    {
        public string TicketBoardName { get; set; } = string.Empty;
        public string TicketTypeName { get; set; } = string.Empty;
        public string TicketSubTypeName { get; set; } = string.Empty;
        /// <summary>
        /// Null here means the stored text was null or not a number; it does not mean zero hours.
        /// </summary>
        public double? TicketBudgetHours { get; set; }
        public bool TicketIncidentAutoCloseEnabled { get; set; }
        /// <summary>
        /// The five priority properties hold whatever GetTicketPriority returns for each level.
        /// They bypass GetString, so its empty-string fallback does not apply to them.
        /// </summary>
        public string TicketIncidentPriorityInformational { get; set; } = string.Empty;
        public string TicketIncidentPriorityLow { get; set; } = string.Empty;
        public string TicketIncidentPriorityMedium { get; set; } = string.Empty;
        public string TicketIncidentPriorityHigh { get; set; } = string.Empty;
        public string TicketIncidentPriorityEmergency { get; set; } = string.Empty;
        public string TicketRecommendationBoardName { get; set; } = string.Empty;
        public string TicketRecommendationTypeName { get; set; } = string.Empty;
        public string TicketRecommendationSubTypeName { get; set; } = string.Empty;
        public double? TicketRecommendationBudgetHours { get; set; }
        public string InactiveContactTicketStatusName { get; set; } = string.Empty;
        public string ContactPortalSecurityLevelName { get; set; } = string.Empty;
        public string TicketRiskDetectionBoardName { get; set; } = string.Empty;
        public string TicketRiskDetectionTypeName { get; set; } = string.Empty;
        public string TicketRiskDetectionSubTypeName { get; set; } = string.Empty;
        public double? TicketRiskDetectionBudgetHours { get; set; }
        public bool TicketRiskDetectionAutoCloseEnabled { get; set; }
        public string TicketRiskDetectionAutoCloseStatusName { get; set; } = string.Empty;
        public string TicketExpiringAppleCertificateBoardName { get; set; } = string.Empty;
        public string TicketExpiringAppleCertificateTypeName { get; set; } = string.Empty;
        public string TicketExpiringAppleCertificateSubTypeName { get; set; } = string.Empty;
        public double? TicketExpiringAppleCertificateBudgetHours { get; set; }
        public bool TicketExpiringAppleCertificateAutoCloseEnabled { get; set; }
        public string TicketExpiringAppleCertificateAutoCloseStatusName { get; set; } = string.Empty;
        public string TicketSecurityComplianceBaselinePolicyBoardName { get; set; } = string.Empty;
        public string TicketSecurityComplianceBaselinePolicyTypeName { get; set; } = string.Empty;
        public string TicketSecurityComplianceBaselinePolicySubTypeName { get; set; } = string.Empty;
        public double? TicketSecurityComplianceBaselinePolicyBudgetHours { get; set; }
        public string TicketSecurityComplianceBaselinePolicyAutoCloseStatusName { get; set; } = string.Empty;
        public string TicketSecurityComplianceIntuneMdmUserScopeBoardName { get; set; } = string.Empty;
        public string TicketSecurityComplianceIntuneMdmUserScopeTypeName { get; set; } = string.Empty;
        public string TicketSecurityComplianceIntuneMdmUserScopeSubTypeName { get; set; } = string.Empty;
        public string TicketEmailSecurityAlertBoardName { get; set; } = string.Empty;
        public string TicketEmailSecurityAlertTypeName { get; set; } = string.Empty;
        public string TicketEmailSecurityAlertSubTypeName { get; set; } = string.Empty;
        public double? TicketEmailSecurityAlertBudgetHours { get; set; }
        /// <summary>
        /// Only a whole number in invariant form fills this: "7" gives 7, while "7.5" or "1,000"
        /// give null.
        /// </summary>
        public int? TicketEmailSecurityAlertGetDataWithinLastXDays { get; set; }
        public bool TicketEmailSecurityAlertAutoCloseEnabled { get; set; }
        public string TicketEmailSecurityAlertAutoCloseStatusName { get; set; } = string.Empty;
        public string TicketDomainRecordsDoesNotExistBoardName { get; set; } = string.Empty;
        public string TicketDomainRecordsDoesNotExistTypeName { get; set; } = string.Empty;
        public string TicketDomainRecordsDoesNotExistSubTypeName { get; set; } = string.Empty;
        public double? TicketDomainRecordsDoesNotExistBudgetHours { get; set; }
        public string TicketDomainRecordsDoesNotExistPriorityName { get; set; } = string.Empty;

        /// <summary>
        /// Returns null for null settings. Otherwise it returns a new policy built from settings,
        /// and the values it assigns replace the declared defaults.
        /// </summary>
        public static PublicGlobalConnectWisePolicy FromUserSettings(UserSettings settings)
        {
            if (settings == null)
            {
                return null;
            }

            // Each assignment reads its own key and none depends on another, so their order has no
            // effect.
            return new PublicGlobalConnectWisePolicy
            {
                TicketBoardName = GetString(settings, UserSettings.CONNECT_WISE_POLICY_TICKET_BOARD_NAME),
                TicketTypeName = GetString(settings, UserSettings.CONNECT_WISE_POLICY_TICKET_TYPE_NAME),
                TicketSubTypeName = GetString(settings, UserSettings.CONNECT_WISE_POLICY_TICKET_SUBTYPE_NAME),
                TicketBudgetHours = GetDouble(settings, UserSettings.CONNECT_WISE_POLICY_TICKET_BUDGET_HOURS),
                TicketIncidentAutoCloseEnabled = GetBool(settings, UserSettings.CONNECT_WISE_POLICY_TICKET_INCIDENT_AUTOCLOSE_ENABLED),
                TicketIncidentPriorityInformational = settings.GetTicketPriority(TicketPriority.Info),
                TicketIncidentPriorityLow = settings.GetTicketPriority(TicketPriority.Low),
                TicketIncidentPriorityMedium = settings.GetTicketPriority(TicketPriority.Medium),
                TicketIncidentPriorityHigh = settings.GetTicketPriority(TicketPriority.High),
                TicketIncidentPriorityEmergency = settings.GetTicketPriority(TicketPriority.Emergency),
                TicketRecommendationBoardName = GetString(settings, UserSettings.CONNECT_WISE_POLICY_TICKET_RECOMMENDATION_BOARD_NAME),
                TicketRecommendationTypeName = GetString(settings, UserSettings.CONNECT_WISE_POLICY_TICKET_RECOMMENDATION_TYPE_NAME),
                TicketRecommendationSubTypeName = GetString(settings, UserSettings.CONNECT_WISE_POLICY_TICKET_RECOMMENDATION_SUBTYPE_NAME),
                TicketRecommendationBudgetHours = GetDouble(settings, UserSettings.CONNECT_WISE_POLICY_TICKET_RECOMMENDATION_BUDGET_HOURS),
                InactiveContactTicketStatusName = GetString(settings, UserSettings.CONNECT_WISE_POLICY_TICKET_INACTIVE_CONTACT_TICKET_STATUS_NAME),
                ContactPortalSecurityLevelName = GetString(settings, UserSettings.CONNECT_WISE_POLICY_TICKET_CONTACT_PORTAL_SECURITY_LEVEL_NAME),
                TicketRiskDetectionBoardName = GetString(settings, UserSettings.CONNECT_WISE_POLICY_TICKET_RISK_DETECTION_BOARD_NAME),
                TicketRiskDetectionTypeName = GetString(settings, UserSettings.CONNECT_WISE_POLICY_TICKET_RISK_DETECTION_TYPE_NAME),
                TicketRiskDetectionSubTypeName = GetString(settings, UserSettings.CONNECT_WISE_POLICY_TICKET_RISK_DETECTION_SUBTYPE_NAME),
                TicketRiskDetectionBudgetHours = GetDouble(settings, UserSettings.CONNECT_WISE_POLICY_TICKET_RISK_DETECTION_BUDGET_HOURS),
                TicketRiskDetectionAutoCloseEnabled = GetBool(settings, UserSettings.CONNECT_WISE_POLICY_TICKET_RISK_DETECTION_AUTOCLOSE_ENABLED_NAME),
                TicketRiskDetectionAutoCloseStatusName = GetString(settings, UserSettings.CONNECT_WISE_POLICY_TICKET_RISK_DETECTION_CLOSE_STATUS_NAME),
                TicketExpiringAppleCertificateBoardName = GetString(settings, UserSettings.CONNECT_WISE_POLICY_TICKET_EXPIRING_APPLE_CERTIFICATE_BOARD_NAME),
                TicketExpiringAppleCertificateTypeName = GetString(settings, UserSettings.CONNECT_WISE_POLICY_TICKET_EXPIRING_APPLE_CERTIFICATE_TYPE_NAME),
                TicketExpiringAppleCertificateSubTypeName = GetString(settings, UserSettings.CONNECT_WISE_POLICY_TICKET_EXPIRING_APPLE_CERTIFICATE_SUBTYPE_NAME),
                TicketExpiringAppleCertificateBudgetHours = GetDouble(settings, UserSettings.CONNECT_WISE_POLICY_TICKET_EXPIRING_APPLE_CERTIFICATE_BUDGET_HOURS),
                TicketExpiringAppleCertificateAutoCloseEnabled = GetBool(settings, UserSettings.CONNECT_WISE_POLICY_TICKET_EXPIRING_APPLE_CERTIFICATE_AUTO_CLOSE_ENABLED),
                TicketExpiringAppleCertificateAutoCloseStatusName = GetString(settings, UserSettings.CONNECT_WISE_POLICY_TICKET_EXPIRING_APPLE_CERTIFICATE_AUTO_CLOSE_STATUS_NAME),
                TicketSecurityComplianceBaselinePolicyBoardName = GetString(settings, UserSettings.CONNECT_WISE_POLICY_TICKET_SECURITY_COMPLIANCE_BASELINE_POLICY_BOARD_NAME),
                TicketSecurityComplianceBaselinePolicyTypeName = GetString(settings, UserSettings.CONNECT_WISE_POLICY_TICKET_SECURITY_COMPLIANCE_BASELINE_POLICY_TYPE_NAME),
                TicketSecurityComplianceBaselinePolicySubTypeName = GetString(settings, UserSettings.CONNECT_WISE_POLICY_TICKET_SECURITY_COMPLIANCE_BASELINE_POLICY_SUBTYPE_NAME),
                TicketSecurityComplianceBaselinePolicyBudgetHours = GetDouble(settings, UserSettings.CONNECT_WISE_POLICY_TICKET_SECURITY_COMPLIANCE_BASELINE_POLICY_BUDGET_HOURS),
                TicketSecurityComplianceBaselinePolicyAutoCloseStatusName = GetString(settings, UserSettings.CONNECT_WISE_POLICY_TICKET_SECURITY_COMPLIANCE_BASELINE_POLICY_AUTO_CLOSE_STATUS_NAME),
                TicketSecurityComplianceIntuneMdmUserScopeBoardName = GetString(settings, UserSettings.CONNECT_WISE_POLICY_TICKET_SECURITY_COMPLIANCE_INTUNE_MDM_USER_SCOPE_BOARD_NAME),
                TicketSecurityComplianceIntuneMdmUserScopeTypeName = GetString(settings, UserSettings.CONNECT_WISE_POLICY_TICKET_SECURITY_COMPLIANCE_INTUNE_MDM_USER_SCOPE_TYPE_NAME),
                TicketSecurityComplianceIntuneMdmUserScopeSubTypeName = GetString(settings, UserSettings.CONNECT_WISE_POLICY_TICKET_SECURITY_COMPLIANCE_INTUNE_MDM_USER_SCOPE_SUBTYPE_NAME),
                TicketEmailSecurityAlertBoardName = GetString(settings, UserSettings.CONNECT_WISE_POLICY_TICKET_EMAIL_SECURITY_ALERT_BOARD_NAME),
                TicketEmailSecurityAlertTypeName = GetString(settings, UserSettings.CONNECT_WISE_POLICY_TICKET_EMAIL_SECURITY_ALERT_TYPE_NAME),
                TicketEmailSecurityAlertSubTypeName = GetString(settings, UserSettings.CONNECT_WISE_POLICY_TICKET_EMAIL_SECURITY_ALERT_SUBTYPE_NAME),
                TicketEmailSecurityAlertBudgetHours = GetDouble(settings, UserSettings.CONNECT_WISE_POLICY_TICKET_EMAIL_SECURITY_ALERT_BUDGET_HOURS),
                TicketEmailSecurityAlertGetDataWithinLastXDays = GetInt(settings, UserSettings.CONNECT_WISE_POLICY_TICKET_EMAIL_SECURITY_ALERT_GET_DATA_WITHIN_X_DAYS),
                TicketEmailSecurityAlertAutoCloseEnabled = GetBool(settings, UserSettings.CONNECT_WISE_POLICY_TICKET_EMAIL_SECURITY_ALERT_AUTO_CLOSE_ENABLED),
                TicketEmailSecurityAlertAutoCloseStatusName = GetString(settings, UserSettings.CONNECT_WISE_POLICY_TICKET_EMAIL_SECURITY_ALERT_AUTO_CLOSE_STATUS_NAME),
                TicketDomainRecordsDoesNotExistBoardName = GetString(settings, UserSettings.CONNECT_WISE_POLICY_TICKET_DOMAIN_RECORDS_DOES_NOT_EXIST_BOARD_NAME),
                TicketDomainRecordsDoesNotExistTypeName = GetString(settings, UserSettings.CONNECT_WISE_POLICY_TICKET_DOMAIN_RECORDS_DOES_NOT_EXIST_TYPE_NAME),
                TicketDomainRecordsDoesNotExistSubTypeName = GetString(settings, UserSettings.CONNECT_WISE_POLICY_TICKET_DOMAIN_RECORDS_DOES_NOT_EXIST_SUBTYPE_NAME),
                TicketDomainRecordsDoesNotExistBudgetHours = GetDouble(settings, UserSettings.CONNECT_WISE_POLICY_TICKET_DOMAIN_RECORDS_DOES_NOT_EXIST_BUDGET_HOURS),
                TicketDomainRecordsDoesNotExistPriorityName = GetString(settings, UserSettings.CONNECT_WISE_POLICY_TICKET_DOMAIN_RECORDS_DOES_NOT_EXIST_PRIORITY_NAME)
            };
        }

        /// <summary>
        /// Turns a null from the settings indexer into string.Empty, so properties filled here are
        /// never null; a stored empty value stays empty.
        /// </summary>
        private static string GetString(UserSettings settings, string key)
        {
            return settings[key] ?? string.Empty;
        }

        private static double? GetDouble(UserSettings settings, string key)
        {
            // Accepts a sign, a decimal point, an exponent, surrounding whitespace and comma group
            // separators in invariant culture. For example "1,234.5" gives 1234.5 and " 2e1 "
            // gives 20, while null, empty or non-numeric text gives null instead of throwing.
            if (!double.TryParse(settings[key], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var value))
            {
                return null;
            }

            return value;
        }

        private static int? GetInt(UserSettings settings, string key)
        {
            // The Integer style allows only surrounding whitespace and a leading sign. " -3 "
            // gives -3, but "3.0", "1,000" or an out-of-range value such as "3000000000" give
            // null.
            if (!int.TryParse(settings[key], NumberStyles.Integer, CultureInfo.InvariantCulture, out var value))
            {
                return null;
            }

            return value;
        }

        private static bool GetBool(UserSettings settings, string key)
        {
            // bool.TryParse accepts true or false in any letter case and ignores surrounding
            // whitespace. "TRUE" gives true, while "1", "yes", empty or null give false, the same
            // as an explicit false.
            return bool.TryParse(settings[key], out var value) && value;
        }
    }
}
