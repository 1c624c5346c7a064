using System;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.Users.Helpers
{
    public static class OrganizationPasswordSettingsHelper
    {
        public static OrganizationPasswordSettings ParseFromString(string settings)
        {
            // Fields are positional and separated by ';', so any new field must be appended at a
            // fresh index. Indexes 16–18, 20 and 21 are not read here. A null string throws.
            string[] array = settings.Split(';');
            // The breach tolerance is read as a string so that an empty result can become null; a
            // non-empty value goes through int.Parse.
            return new OrganizationPasswordSettings
            {
                Enabled = GetValueSafe(array, 0, OrganizationDefaultPasswordSettings.Enabled),
                MinimumLength = GetValueSafe(array, 1, OrganizationDefaultPasswordSettings.MinimumLength),
                MaximumLength = GetValueSafe(array, 2, OrganizationDefaultPasswordSettings.MaximumLength),
                UppercaseLettersCount = GetValueSafe(array, 3, OrganizationDefaultPasswordSettings.UppercaseLettersCount),
                NumbersCount = GetValueSafe(array, 4, OrganizationDefaultPasswordSettings.NumbersCount),
                SymbolsCount = GetValueSafe(array, 5, OrganizationDefaultPasswordSettings.SymbolsCount),
                NotEqualedUserName = GetValueSafe(array, 6, OrganizationDefaultPasswordSettings.NotEqualedUserName),
                AccountLockoutThreshold = GetValueSafe(array, 7, OrganizationDefaultPasswordSettings.AccountLockoutThreshold),
                EnforcePasswordHistory = GetValueSafe(array, 8, OrganizationDefaultPasswordSettings.EnforcePasswordHistory),
                AccountLockoutDuration = GetValueSafe(array, 9, OrganizationDefaultPasswordSettings.AccountLockoutDuration),
                ResetAccountLockoutCounterAfter = GetValueSafe(array, 10, OrganizationDefaultPasswordSettings.ResetAccountLockoutCounterAfter),
                LockoutSettingsEnabled = GetValueSafe(array, 11, OrganizationDefaultPasswordSettings.LockoutSettingsEnabled),
                PasswordComplexityEnabled = GetValueSafe(array, 12, OrganizationDefaultPasswordSettings.PasswordComplexityEnabled),
                MaxPasswordAge = GetValueSafe(array, 13, OrganizationDefaultPasswordSettings.MaxPasswordAge),
                SendPasswordChangeNotification = GetValueSafe(array, 14, OrganizationDefaultPasswordSettings.SendPasswordChangeNotification),
                NotificationDays = GetValueSafe(array, 15, OrganizationDefaultPasswordSettings.NotificationDays),
                MinPasswordAge = GetValueSafe(array, 19, OrganizationDefaultPasswordSettings.MinPasswordAge),
                PasswordBreachTolerance = !string.IsNullOrEmpty(GetValueSafe(array, 23, OrganizationDefaultPasswordSettings.PasswordBreachTolerance.ToString() ?? "")) ? int.Parse(GetValueSafe(array, 23, OrganizationDefaultPasswordSettings.PasswordBreachTolerance.ToString() ?? "")) : null,
                NotificationDaysAfterExpiration = GetValueSafe(array, 24, OrganizationDefaultPasswordSettings.NotificationDaysAfterExpiration),
                AutoRenewDays = GetValueSafe(array, 22, OrganizationDefaultPasswordSettings.AutoRenewDays)
            };
        }

        /// <summary>
        /// Returns the default when the index is past the end, the field is empty or conversion
        /// fails, so a short or damaged string still yields full settings.
        /// </summary>
        private static T GetValueSafe<T>(string[] array, int index, T defaultValue)
        {
            try
            {
                // Convert.ChangeType to bool accepts only "True"/"False" in any case, so "1"
                // throws here and falls back to the default.
                return array.Length > index ? (!string.IsNullOrEmpty(array[index]) ? (T)Convert.ChangeType(array[index], typeof(T)) : defaultValue) : defaultValue;
            }
            catch
            {
                // Catching everything keeps one bad field from aborting the whole parse.
                return defaultValue;
            }
        }
    }
}
