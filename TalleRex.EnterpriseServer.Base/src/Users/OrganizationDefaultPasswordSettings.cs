/*
 * Process-wide default values for organization password, lockout, expiry, notification, two-factor
 * and invite settings, read as static fields with no instance state. Every field except the last
 * two is readonly, so those values are fixed once the class is initialised.
 */
namespace TalleRex.EnterpriseServer.Base.Users
{
    public static class OrganizationDefaultPasswordSettings
    {
        public static readonly bool Enabled = false;
        public static readonly int MinimumLength = 6;
        public static readonly int MaximumLength = 10;
        public static readonly int UppercaseLettersCount = 1;
        public static readonly int NumbersCount = 1;
        public static readonly int SymbolsCount = 1;
        public static readonly bool NotEqualedUserName = false;
        public static readonly int AccountLockoutThreshold = 5;
        public static readonly int EnforcePasswordHistory = 3;
        public static readonly int AccountLockoutDuration = 5;
        public static readonly int ResetAccountLockoutCounterAfter = 5;
        public static readonly bool LockoutSettingsEnabled = true;
        public static readonly bool PasswordComplexityEnabled = true;

        public static readonly int MaxPasswordAge = 120;
        public static readonly int MinPasswordAge = 0;


        public static readonly bool SendPasswordChangeNotification = true;

        public static readonly int NotificationDays = 15;

        public static readonly int NotificationDaysAfterExpiration = 90;

        public static readonly bool RequireTwoFactorEnabled = false;

        /// <summary>
        /// Holds the enum member's name produced by ToString, not its numeric value.
        /// </summary>
        public static readonly string RequireTwoFactorProvider = TwoFactorProvider.SmsCode.ToString();
        public static readonly int ResetCodeLifeSpan = 3;

        public static readonly int InviteExpiredHours = 24;

        public static readonly int AutoRenewDays = 30;

        /// <summary>
        /// Not readonly, so any code can assign it at run time, and every reader in the process
        /// sees the new value.
        /// </summary>
        public static bool OverideSMSTwoFormIfUserHasMicrosoftMFA = true;

        /// <summary>
        /// Null by default, which as a nullable int means no value at all and is distinct from
        /// zero; it is also assignable at run time.
        /// </summary>
        public static int? PasswordBreachTolerance = null;
    }
}
