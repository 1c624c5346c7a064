/*
 * Sign-in outcome codes take 0 to 14 from their order, with Success at 0 and
 * SuccessExternalLoginRequired at 14. The second names below reuse those numbers, so either name
 * stores and compares as the same value.
 */
namespace TalleRex.EnterpriseServer.Base.Auth
{
    public enum AuthResultCode
    {
        /// <summary>
        /// Inserting a member above the second names renumbers every member after it.
        /// </summary>
        Success,
        TwoFactorRequired,
        InvalidLoginPassword,
        InvalidTwoFactor,
        AccountIsBlocked,
        InvalidRecaprcha,
        PasswordExpired,
        NewPasswordInvalid,
        NewPasswordUsed,
        NewPasswordErrorSaving,
        PasswordChanged,
        FirstInstall,
        ExternalLoginRequire,
        AuthenticatorOtpNotSetup,
        SuccessExternalLoginRequired,
        // The names AuthController gives the same codes.
        InvalidPassword = InvalidLoginPassword,
        /// <summary>
        /// Two names share each of these values, so Enum.ToString may print either one; compare
        /// values, not names.
        /// </summary>
        AccountLocked = AccountIsBlocked,
        InvalidRecaptcha = InvalidRecaprcha,
        PasswordChangeRequired = PasswordExpired,
        NewPasswordPolicyError = NewPasswordInvalid,
        NewPasswordPolicyHistoryError = NewPasswordUsed,
        PasswordChangeFailure = NewPasswordErrorSaving,
        PasswordChangedFailure = PasswordChanged,
        EmptyPwdFirstUse = FirstInstall,
        ExternalLoginRequired = ExternalLoginRequire,
        NoAuthenticatorOtpId = AuthenticatorOtpNotSetup,
        ExternalLoginSetupRequired = SuccessExternalLoginRequired
    }
}
