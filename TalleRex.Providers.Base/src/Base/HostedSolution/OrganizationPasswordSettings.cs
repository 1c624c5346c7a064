using System;

namespace TalleRex.Providers.Base.HostedSolution
{
    /// <summary>
    /// An organization's password and lockout policy, stored as one ';'-separated string and
    /// applied to Active Directory and Microsoft 365; the members are those
    /// the enterprise server parses, with the types of its defaults.
    /// </summary>
    [Serializable]
    public class OrganizationPasswordSettings
    {
        public bool Enabled { get; set; }

        public int MinimumLength { get; set; }

        public int MaximumLength { get; set; }

        public int UppercaseLettersCount { get; set; }

        public int NumbersCount { get; set; }

        public int SymbolsCount { get; set; }

        public bool NotEqualedUserName { get; set; }

        public int AccountLockoutThreshold { get; set; }

        public int EnforcePasswordHistory { get; set; }

        public int AccountLockoutDuration { get; set; }

        public int ResetAccountLockoutCounterAfter { get; set; }

        public bool LockoutSettingsEnabled { get; set; }

        public bool PasswordComplexityEnabled { get; set; }

        public int MaxPasswordAge { get; set; }

        public int MinPasswordAge { get; set; }

        public bool SendPasswordChangeNotification { get; set; }

        public int NotificationDays { get; set; }

        public int NotificationDaysAfterExpiration { get; set; }

        public int? PasswordBreachTolerance { get; set; }

        public int AutoRenewDays { get; set; }
    }

    /// <summary>
    /// Result of creating (or finding, or restoring) a user in Entra ID: Result.Value is 101 when
    /// the user already existed.
    /// </summary>
    [Serializable]
    public class CreateUserInAADResult
    {
        public ResultObjects.IntResult Result { get; set; }

        public string AzureObjectId { get; set; }
    }
}
