using System;
using System.Linq;
using TalleRex.EnterpriseServer.Code.Servers;

namespace TalleRex.EnterpriseServer.Code.Data
{
    /// <summary>
    /// Which schedule parameter values are secrets, stored encrypted at rest (SecretsAtRestConverter) and masked in
    /// the scheduled-tasks report (ScheduledTasksReportManager). A secret is a text parameter (String, or a type no
    /// task row names) whose ID ends in PASSWORD or SECRET (e.g. SCHEDULE_TASK_AZURE_BACKUPS_IMPORT's APP_SECRET), or
    /// whose ID without underscores is one of the service settings' secret names (API_KEY, API_TOKEN, CLIENT_SECRET ...).
    /// Flags and numbers are none, so MAX_PASSWORD_AGE_IS_MORE or DELETE_USER_PASSWORDS stay readable. The rule is
    /// the same for every task.
    /// </summary>
    public static class ScheduleSecretParameters
    {
        /// <summary>The prefix SecretsAtRestConverter writes before an encrypted parameter value.</summary>
        public const string EncryptedPrefix = "enc1:";

        private static readonly string[] SecretLastWords = { "PASSWORD", "SECRET" };

        public static bool IsSecret(string taskId, string parameterId, string dataTypeId)
        {
            if (string.IsNullOrEmpty(parameterId))
                return false;
            if (dataTypeId != null && !string.Equals(dataTypeId, "String", StringComparison.OrdinalIgnoreCase))
                return false;

            string lastWord = parameterId.Split('_').Last();
            return SecretLastWords.Contains(lastWord, StringComparer.OrdinalIgnoreCase)
                || ServiceSettingSecretNames.IsEncryptedSince18056(parameterId.Replace("_", ""));
        }

        /// <summary>True when the stored value carries the converter's prefix.</summary>
        public static bool IsStoredEncrypted(string value)
        {
            return value != null && value.StartsWith(EncryptedPrefix, StringComparison.Ordinal);
        }
    }
}
