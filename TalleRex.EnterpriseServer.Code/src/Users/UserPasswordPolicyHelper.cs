using System;
using System.Globalization;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Code.Users
{
    /// <summary>
    /// Reads the positional "PasswordPolicy" text of a user's TalleRex policy
    /// (";"-separated, the order of UserPasswordPolicyExtended's properties, as
    /// OrganizationPasswordSettingsHelper reads the same layout).
    /// </summary>
    public static class UserPasswordPolicyHelper
    {
        public const int LockoutThresholdIndex = 7;
        public const int PasswordHistoryIndex = 8;
        public const int LockoutDurationIndex = 9;
        public const int LockoutResetIndex = 10;
        public const int MaxAgeIndex = 13;
        public const int SendNotificationIndex = 14;
        public const int NotificationDaysIndex = 15;
        public const int ResetCodeLifeSpanIndex = 18;
        public const int InviteValidityHoursIndex = 20;
        public const int OverrideSmsIndex = 21;

        public static UserPasswordPolicyExtended ParseUserPasswordPolicy(string policy)
        {
            string[] p = (policy ?? string.Empty).Split(';');
            return new UserPasswordPolicyExtended
            {
                PolicyEnabled = GetPartsValueSafe(p, 0, false),
                MinLength = GetNullable(p, 1),
                MaxLength = GetNullable(p, 2),
                MinUpperCase = GetNullable(p, 3),
                MinNumbers = GetNullable(p, 4),
                MinSymbols = GetNullable(p, 5),
                NotEqualToUserName = GetPartsValueSafe(p, 6, false),
                AccountLockoutThreshold = GetNullable(p, LockoutThresholdIndex),
                EnforcePasswordHistory = GetNullable(p, PasswordHistoryIndex),
                AccountLockoutDuration = GetNullable(p, LockoutDurationIndex),
                AccountLockoutResetCounterAfter = GetNullable(p, LockoutResetIndex),
                AccountLockoutEnabled = GetPartsValueSafe(p, 11, false),
                PasswordComplexityEnabled = GetPartsValueSafe(p, 12, false),
                PasswodMaxAge = GetNullable(p, MaxAgeIndex),
                PasswordChangeNotificationEnabled = GetPartsValueSafe(p, SendNotificationIndex, false),
                PasswordNotificationDays = GetNullable(p, NotificationDaysIndex),
                MfaRequired = GetPartsValueSafe(p, 16, false),
                MfaProvider = GetPartsValueSafe<string>(p, 17, null),
                ResetCodeLifeSpan = GetNullable(p, ResetCodeLifeSpanIndex),
                PasswordMinAge = GetNullable(p, 19),
                InviteExpiresAfterHours = GetNullable(p, InviteValidityHoursIndex),
                OverrideSmsWhenUserHasMicrosoftMfa = GetPartsValueSafe(p, OverrideSmsIndex, OrganizationDefaultPasswordSettings.OverideSMSTwoFormIfUserHasMicrosoftMFA),
                AutoRenewDays = GetNullable(p, 22),
                BreachTolerance = GetNullable(p, 23),
                PasswordNotificationDaysAfterExpiration = GetNullable(p, 24),
                BreachLookupEnabled = GetPartsValueSafe(p, 25, false)
            };
        }

        /// <summary>
        /// The value at index, or defaultValue when the parts are null, too short, the field is
        /// empty or does not convert.
        /// </summary>
        public static T GetPartsValueSafe<T>(string[] parts, int index, T defaultValue)
        {
            if (parts == null || parts.Length <= index || string.IsNullOrEmpty(parts[index]))
                return defaultValue;

            try
            {
                return (T)Convert.ChangeType(parts[index], typeof(T), CultureInfo.InvariantCulture);
            }
            catch
            {
                return defaultValue;
            }
        }

        private static int? GetNullable(string[] parts, int index)
        {
            int value = GetPartsValueSafe(parts, index, int.MinValue);
            return value == int.MinValue ? null : value;
        }
    }
}
