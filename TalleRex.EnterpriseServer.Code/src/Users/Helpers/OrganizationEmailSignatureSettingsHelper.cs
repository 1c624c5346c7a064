/*
 * Turns a semicolon-separated settings string into EmailSignatureSettings, reading field 0 as
 * AllowUserControl and field 1 as SignatureId.
 */
using System;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.Users.Helpers
{
    public static class OrganizationEmailSignatureSettingsHelper
    {
        public static EmailSignatureSettings ParseFromString(string settings)
        {
            // A null settings string throws here, before any default can apply.
            var array = settings.Split(';');
            return new EmailSignatureSettings
            {
                AllowUserControl = GetValueSafe(array, 0, OrganizationDefaultEmailSignatureSettings.AllowUserControl),
                SignatureId = GetValueSafe(array, 1, OrganizationDefaultEmailSignatureSettings.SignatureId),
            };
        }

        /// <summary>
        /// A missing, empty or unconvertible field yields the default instead of failing. The
        /// target type comes from the default value's type, so "x" against a numeric default falls
        /// back.
        /// </summary>
        private static T GetValueSafe<T>(string[] array, int index, T defaultValue)
        {
            try
            {
                if (array.Length <= index) return defaultValue;
                return string.IsNullOrEmpty(array[index]) ? defaultValue : (T)Convert.ChangeType(array[index], typeof(T));
            }
            catch
            {
                return defaultValue;
            }
        }
    }
}
