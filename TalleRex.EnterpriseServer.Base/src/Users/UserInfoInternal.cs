/*
 * A user record extended with credential and multi-factor data, where each field with the secret
 * attribute holds a password, salt, state or token.
 */
using TalleRex.EnterpriseServer.Base.Common;

namespace TalleRex.EnterpriseServer.Base.Users
{
    public class UserInfoInternal : UserInfo
    {
        [SecretField]
        public string Password { get; set; }

        [SecretField]
        public string OneTimePasswordState { get; set; }
        
        [SecretField]
        public string Salt { get; set; }

        [SecretField]
        public string TwoFactorToken { get; set; }

        /// <summary>
        /// Nullable, so an unset value stays apart from an explicit false.
        /// </summary>
        public bool? MfaPassed { get ; set; }

        // The GetUser*Internally procedures return it (Migration 4548).
        public bool HasAuthenticatorOtpSecret { get; set; }
    }
}
