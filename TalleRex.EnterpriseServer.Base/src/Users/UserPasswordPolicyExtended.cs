/*
 * Holds the full stored password settings: length, complexity, lockout, history, expiry,
 * notification, invite, multi-factor and breach lookup. GetPolicy reduces them to a
 * UserPasswordPolicy that carries only the length, complexity, user-name and breach-tolerance
 * rules.
 */
namespace TalleRex.EnterpriseServer.Base.Users
{
    public class UserPasswordPolicyExtended
    {
        public bool PolicyEnabled { get; set; }

        public int? MinLength { get; set; }
        public int? MaxLength { get; set; }

        public int? MinUpperCase { get; set; }

        public int? MinNumbers { get; set; }

        public int? MinSymbols { get; set; }

        public bool NotEqualToUserName { get; set; }

        public int? AccountLockoutThreshold { get; set; }

        public int? EnforcePasswordHistory { get; set; }

        public int? AccountLockoutDuration { get; set; }

        public int? AccountLockoutResetCounterAfter { get; set; }

        public bool AccountLockoutEnabled { get; set; }

        public bool PasswordComplexityEnabled { get; set; }

        public int? PasswodMaxAge { get; set; }

        public bool PasswordChangeNotificationEnabled { get; set; }

        public int? PasswordNotificationDays { get; set; }
        
        public bool MfaRequired { get; set; }

        public string MfaProvider { get; set; }

        public int? ResetCodeLifeSpan { get; set; }
        
        public int? PasswordMinAge { get; set; }

        public int? InviteExpiresAfterHours { get; set; }

        public bool OverrideSmsWhenUserHasMicrosoftMfa { get; set; }

        public int? AutoRenewDays { get; set; }

        public int? BreachTolerance { get; set; }

        public int? PasswordNotificationDaysAfterExpiration { get; set; }
        
        public bool BreachLookupEnabled { get; set; }

        /// <summary>
        /// Builds a new object on each call and copies only values, so later changes to this
        /// instance do not reach a result already returned.
        /// </summary>
        public UserPasswordPolicy GetPolicy()
        {
            // When the policy is disabled, every rule is dropped. The result has all numbers null
            // and NotEqualToUserName false, whatever the other properties hold.
            if (!PolicyEnabled)
            {
                return new UserPasswordPolicy();
            }

            // Length limits, breach tolerance and the user-name rule copy across unchanged. The
            // three character-class minimums pass only while PasswordComplexityEnabled is true.
            // For example, MinNumbers 2 with complexity off yields null, and with it on yields 2.
            return new UserPasswordPolicy() 
            {
                BreachTolerance = BreachTolerance,
                MaxLength = MaxLength,
                MinLength = MinLength,
                MinNumbers = PasswordComplexityEnabled ? MinNumbers : (int?) null,
                MinSymbols = PasswordComplexityEnabled ? MinSymbols : (int?)null,
                MinUpperCase = PasswordComplexityEnabled ? MinUpperCase : (int?)null,
                NotEqualToUserName = NotEqualToUserName,
            };
        }
    }
}
