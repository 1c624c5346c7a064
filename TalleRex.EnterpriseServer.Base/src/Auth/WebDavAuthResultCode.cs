/*
 * WebDAV sign-in result codes, with second names that share the same values.
 */
namespace TalleRex.EnterpriseServer.Base.Auth
{
    public enum WebDavAuthResultCode
    {
        Success,
        TwoFactorRequired,
        InvalidLoginPassword,
        InvalidTwoFactor,
        /// <summary>
        /// The explicit 5 leaves 4 unused and keeps these first five names at AuthResultCode's
        /// numbers. It also makes the next two members 6 and 7.
        /// </summary>
        InvalidRecaprcha = 5,
        AuthenticatorOtpNotSetup,
        TwoFactorResendTooSoon,
        // The names WebDavAuthController gives the same codes.
        Successful = Success,
        InvalidPassword = InvalidLoginPassword,
        InvalidTwoFactorCode = InvalidTwoFactor,
        InvalidRecaptcha = InvalidRecaprcha,
        AuthenticatorUnavailable = AuthenticatorOtpNotSetup,
        TwoFactorCodeAlreadySent = TwoFactorResendTooSoon
    }
}
