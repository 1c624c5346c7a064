/*
 * Turns a semicolon-separated string into OrganizationPasswordSettings by fixed position, so each
 * value's meaning comes only from its slot index. A field whose slot is absent, empty or not
 * convertible to that field's type gets the matching OrganizationDefaultPasswordSettings value, so
 * a short or partly broken string still yields a full settings object.
 */
using TalleRex.Core.Common.HostedSolution;
using TalleRex.CoreEnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Code.Users.Helpers
{
    public static class OrganizationPasswordSettingsHelper
    {
        /// <summary>
        /// Slots 16, 17, 18, 20 and 21 are never read, so writers must keep MinPasswordAge at 19
        /// and AutoRenewDays at 22. For example, "True;8" sets Enabled to true and MinimumLength to
        /// 8, and every later field falls back to its default.
        /// </summary>
        public static OrganizationPasswordSettings ParseFromString(string settings)
        {
            var parts = settings.Split(';');

            return new OrganizationPasswordSettings
            {
                Enabled = GetValueSafe(parts, 0, OrganizationDefaultPasswordSettings.Enabled),
                MinimumLength = GetValueSafe(parts, 1, OrganizationDefaultPasswordSettings.MinimumLength),
                MaximumLength = GetValueSafe(parts, 2, OrganizationDefaultPasswordSettings.MaximumLength),
                UppercaseLettersCount = GetValueSafe(parts, 3, OrganizationDefaultPasswordSettings.UppercaseLettersCount),
                NumbersCount = GetValueSafe(parts, 4, OrganizationDefaultPasswordSettings.NumbersCount),
                SymbolsCount = GetValueSafe(parts, 5, OrganizationDefaultPasswordSettings.SymbolsCount),
                NotEqualedUserName = GetValueSafe(parts, 6, OrganizationDefaultPasswordSettings.NotEqualedUserName),
                AccountLockoutThreshold = GetValueSafe(parts, 7, OrganizationDefaultPasswordSettings.AccountLockoutThreshold),
                EnforcePasswordHistory = GetValueSafe(parts, 8, OrganizationDefaultPasswordSettings.EnforcePasswordHistory),
                AccountLockoutDuration = GetValueSafe(parts, 9, OrganizationDefaultPasswordSettings.AccountLockoutDuration),
                ResetAccountLockoutCounterAfter = GetValueSafe(parts, 10, OrganizationDefaultPasswordSettings.ResetAccountLockoutCounterAfter),
                LockoutSettingsEnabled = GetValueSafe(parts, 11, OrganizationDefaultPasswordSettings.LockoutSettingsEnabled),
                PasswordComplexityEnabled = GetValueSafe(parts, 12, OrganizationDefaultPasswordSettings.PasswordComplexityEnabled),
                MaxPasswordAge = GetValueSafe(parts, 13, OrganizationDefaultPasswordSettings.MaxPasswordAge),
                SendPasswordChangeNotification = GetValueSafe(parts, 14, OrganizationDefaultPasswordSettings.SendPasswordChangeNotification),
                NotificationDays = GetValueSafe(parts, 15, OrganizationDefaultPasswordSettings.NotificationDays),
                MinPasswordAge = GetValueSafe(parts, 19, OrganizationDefaultPasswordSettings.MinPasswordAge),
                AutoRenewDays = GetValueSafe(parts, 22, OrganizationDefaultPasswordSettings.AutoRenewDays)
            };
        }

        /// <summary>
        /// Convert.ChangeType uses the standard string parsers, so "1" for a bool slot or "abc" for
        /// a numeric slot throws. The empty catch turns that into defaultValue rather than failing
        /// the whole parse.
        /// </summary>
        private static T GetValueSafe<T>(string[] array, int index, T defaultValue)
        {
            try
            {
                // An index at or beyond Length means the string was shorter than expected, which
                // falls through to the default.
                if (array.Length > index)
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
