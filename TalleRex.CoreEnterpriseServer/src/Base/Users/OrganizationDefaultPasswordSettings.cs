/*
 * Static defaults for organization password, lockout, reset and two-factor options. Because these
 * are static readonly fields rather than consts, dependents read the values at runtime, and
 * changing one does not require recompiling callers.
 */
namespace TalleRex.CoreEnterpriseServer.Base.Users
{
    public static class OrganizationDefaultPasswordSettings
    {
        public static readonly bool Enabled = false;
        /// <summary>
        /// With these values a password must be 6 to 10 characters long, with at least one
        /// uppercase letter, one number and one symbol, once complexity applies.
        /// </summary>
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

        public static readonly int MaxPasswordAge = 90;
        public static readonly int MinPasswordAge = 0;
        public static readonly bool SendPasswordChangeNotification = true;
        public static readonly int NotificationDays = 15;

        public static readonly bool RequireTwoFactorEnabled = false;
        public static readonly string RequireTwoFactorProvider = "SmsCode";
        public static readonly int ResetCodeLifeSpan = 3;
        public static readonly int InviteExpiredHours = 24;
        public static readonly int AutoRenewDays = 30;
        /// <summary>
        /// Unlike the other members, this field is not readonly, so any code can change it at
        /// runtime and the change applies to the whole process.
        /// </summary>
        public static bool OverideSMSTwoFormIfUserHasMicrosoftMFA = true;
    }
}
