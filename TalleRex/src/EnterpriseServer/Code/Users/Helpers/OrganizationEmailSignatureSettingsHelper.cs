/*
 * Parses a semicolon-separated string into EmailSignatureSettings, with slot 0 as AllowUserControl
 * and slot 1 as SignatureId. Any slot that is missing, empty or not convertible takes the
 * organization default, so "true" alone yields the default SignatureId.
 */
using TalleRex.Core.Common.HostedSolution;
using TalleRex.CoreEnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Code.Users.Helpers
{
    public static class OrganizationEmailSignatureSettingsHelper
    {
        public static EmailSignatureSettings ParseFromString(string settings)
        {
            // settings must not be null, because Split runs before any default can apply.
            var parts = settings.Split(';');

            return new EmailSignatureSettings
            {
                AllowUserControl = GetValueSafe(parts, 0, OrganizationDefaultEmailSignatureSettings.AllowUserControl),
                SignatureId = GetValueSafe(parts, 1, OrganizationDefaultEmailSignatureSettings.SignatureId)
            };
        }

        /// <summary>
        /// Returns defaultValue when index is past the end, the slot is empty, or
        /// Convert.ChangeType throws, since the empty catch swallows every conversion error.
        /// </summary>
        private static T GetValueSafe<T>(string[] array, int index, T defaultValue)
        {
            try
            {
                if(array.Length > index)
                {
                    if (string.IsNullOrEmpty(array[index]))
                        return defaultValue;

                    return (T)System.Convert.ChangeType(array[index], typeof (T));
                }
            }
            catch
            {
            }

            return defaultValue;
        }
    }
}
