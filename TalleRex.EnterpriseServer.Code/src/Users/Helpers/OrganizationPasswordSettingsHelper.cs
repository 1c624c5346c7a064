/*
 * Parses a semicolon-separated string into OrganizationPasswordSettings by fixed position, filling
 * gaps from OrganizationDefaultPasswordSettings. Positions 0 to 15 are read in order, then 19, 22,
 * 23 and 24. Positions 16 to 18, 20 and 21 are never read. Inserting or removing a field therefore
 * shifts every later mapping.
 */
using System;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.Users.Helpers
{
    public static class OrganizationPasswordSettingsHelper
    {
        public static OrganizationPasswordSettings ParseFromString(string settings)
        {
            // A null settings string throws here. An empty one yields a single empty field, so
            // every property takes its default.
            string[] fields = settings.Split(';');
            // Field 23 is read as text, falling back to the default's string form, and then
            // converted with int.Parse. int.Parse sits outside GetValueSafe's catch, so a
            // non-numeric value there throws instead of falling back. An empty result gives null,
            // and "7" at index 23 gives 7.
            return new OrganizationPasswordSettings
            {
                Enabled = GetValueSafe(fields, 0, OrganizationDefaultPasswordSettings.Enabled),
                MinimumLength = GetValueSafe(fields, 1, OrganizationDefaultPasswordSettings.MinimumLength),
                MaximumLength = GetValueSafe(fields, 2, OrganizationDefaultPasswordSettings.MaximumLength),
                UppercaseLettersCount = GetValueSafe(fields, 3, OrganizationDefaultPasswordSettings.UppercaseLettersCount),
                NumbersCount = GetValueSafe(fields, 4, OrganizationDefaultPasswordSettings.NumbersCount),
                SymbolsCount = GetValueSafe(fields, 5, OrganizationDefaultPasswordSettings.SymbolsCount),
                NotEqualedUserName = GetValueSafe(fields, 6, OrganizationDefaultPasswordSettings.NotEqualedUserName),
                AccountLockoutThreshold = GetValueSafe(fields, 7, OrganizationDefaultPasswordSettings.AccountLockoutThreshold),
                EnforcePasswordHistory = GetValueSafe(fields, 8, OrganizationDefaultPasswordSettings.EnforcePasswordHistory),
                AccountLockoutDuration = GetValueSafe(fields, 9, OrganizationDefaultPasswordSettings.AccountLockoutDuration),
                ResetAccountLockoutCounterAfter = GetValueSafe(fields, 10, OrganizationDefaultPasswordSettings.ResetAccountLockoutCounterAfter),
                LockoutSettingsEnabled = GetValueSafe(fields, 11, OrganizationDefaultPasswordSettings.LockoutSettingsEnabled),
                PasswordComplexityEnabled = GetValueSafe(fields, 12, OrganizationDefaultPasswordSettings.PasswordComplexityEnabled),
                MaxPasswordAge = GetValueSafe(fields, 13, OrganizationDefaultPasswordSettings.MaxPasswordAge),
                SendPasswordChangeNotification = GetValueSafe(fields, 14, OrganizationDefaultPasswordSettings.SendPasswordChangeNotification),
                NotificationDays = GetValueSafe(fields, 15, OrganizationDefaultPasswordSettings.NotificationDays),
                MinPasswordAge = GetValueSafe(fields, 19, OrganizationDefaultPasswordSettings.MinPasswordAge),
                PasswordBreachTolerance = !string.IsNullOrEmpty(GetValueSafe(fields, 23, OrganizationDefaultPasswordSettings.PasswordBreachTolerance.ToString() ?? "")) ? int.Parse(GetValueSafe(fields, 23, OrganizationDefaultPasswordSettings.PasswordBreachTolerance.ToString() ?? "")) : null,
                NotificationDaysAfterExpiration = GetValueSafe(fields, 24, OrganizationDefaultPasswordSettings.NotificationDaysAfterExpiration),
                AutoRenewDays = GetValueSafe(fields, 22, OrganizationDefaultPasswordSettings.AutoRenewDays)
            };
        }

        /// <summary>
        /// Matches the email signature helper: a short array, an empty field or a failed
        /// Convert.ChangeType to the default's type all return the default. For example, "abc" at
        /// index 1 leaves MinimumLength at its default if that default is numeric.
        /// </summary>
        private static T GetValueSafe<T>(string[] array, int index, T defaultValue)
        {
            try
            {
                return array.Length > index ? (!string.IsNullOrEmpty(array[index]) ? (T)Convert.ChangeType(array[index], typeof(T)) : defaultValue) : defaultValue;
            }
            catch
            {
                return defaultValue;
            }
        }
    }
}
