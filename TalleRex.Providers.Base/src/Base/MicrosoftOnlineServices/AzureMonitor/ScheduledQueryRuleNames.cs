/*
 * Builds names for scheduled query rules from a template name and a resource name, and tells
 * whether a rule name starts with a given template's name.
 */
using System;
using System.Text;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor
{
    public static class ScheduledQueryRuleNames
    {
        #region Fields

        private const int MaxLength = 260;

        private const string ForbiddenCharacters = "<>*%&:\\?+/#{}";

        #endregion

        #region Public methods

        /// <summary>
        /// Joins with '-' when resourceName is non-empty, drops control characters, replaces each
        /// forbidden character with '-', cuts to 260 characters and then trims trailing dots and
        /// spaces, so the result can be shorter than 260. For example ("Cpu/High", "vm1") gives
        /// "Cpu-High-vm1".
        /// </summary>
        public static string Build(string templateName, string resourceName)
        {
            var raw = string.IsNullOrEmpty(resourceName)
                ? templateName
                : $"{templateName}-{resourceName}";

            if (string.IsNullOrEmpty(raw))
            {
                return raw;
            }

            var sanitized = SanitizeCharacters(raw);
            if (sanitized.Length > MaxLength)
            {
                sanitized = sanitized.Substring(0, MaxLength);
            }

            return sanitized.TrimEnd('.', ' ');
        }

        public static bool IsInstanceOf(string ruleName, string templateName)
        {
            if (string.IsNullOrEmpty(ruleName) || string.IsNullOrEmpty(templateName))
            {
                return false;
            }

            // Tests both the raw and the sanitized template name, followed by '-', as a prefix
            // ignoring case, so "cpu-high-vm1" counts as built from "Cpu/High".
            return ruleName.StartsWith(templateName + "-", StringComparison.OrdinalIgnoreCase)
                || ruleName.StartsWith(SanitizeCharacters(templateName) + "-", StringComparison.OrdinalIgnoreCase);
        }

        #endregion

        #region Private methods

        private static string SanitizeCharacters(string raw)
        {
            var builder = new StringBuilder(raw.Length);
            foreach (var ch in raw)
            {
                if (char.IsControl(ch))
                {
                    continue;
                }
                builder.Append(ForbiddenCharacters.IndexOf(ch) >= 0 ? '-' : ch);
            }
            return builder.ToString();
        }

        #endregion
    }
}
