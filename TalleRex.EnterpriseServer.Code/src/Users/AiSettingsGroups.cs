/*
 * Decides whether a named user-settings group may be used through the AI channel by checking the
 * name against a fixed allow-list. DeniedMessage is the text to return when the check fails.
 */
using System;
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Code.Users
{
    public static class AiSettingsGroups
    {
        public const string DeniedMessage = "This settings group is not available to the AI channel.";

        /// <summary>
        /// Any group not in this set is refused. Comparison ignores case, so a name that differs
        /// from a listed constant only in letter case still matches.
        /// </summary>
        private static readonly HashSet<string> Allowed = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            UserSettings.DEVICE_BACKUP_REPORT_POLICY,
            UserSettings.AZURE_BACKUP_REPORT_POLICY,
            UserSettings.DEVICE_AUTO_DEEPDIVE_POLICY,
            UserSettings.AZURE_SECURITY_POLICY,
            UserSettings.RISK_DETECTION_POLICY,
            UserSettings.TALLEREX_PEER_ACCOUNT_PROFILE_POLICY,
            UserSettings.TALLEREX_CUSTOMER_ACCOUNT_PROFILE_POLICY,
            UserSettings.TALLEREX_RESELLER_ACCOUNT_PROFILE_POLICY,
            UserSettings.NOTES_POLICY,
            UserSettings.WINDOWS_AGENT_POLICY,
            UserSettings.WEB_POLICY,
            UserSettings.FTP_POLICY,
            UserSettings.MAIL_POLICY,
            UserSettings.MSSQL_POLICY,
            UserSettings.MYSQL_POLICY,
            UserSettings.OS_POLICY,
            UserSettings.EXCHANGE_POLICY,
            UserSettings.SHAREPOINT_POLICY
        };

        /// <summary>
        /// Null, empty or whitespace-only names return false. Otherwise surrounding whitespace is
        /// trimmed first, so "  X " is looked up as "X".
        /// </summary>
        public static bool IsAllowed(string settingsName) =>
            !string.IsNullOrWhiteSpace(settingsName) && Allowed.Contains(settingsName.Trim());
    }
}
