/*
 * Password restore channel: Email 0 (the default), Sms 1, and OneTimePassword 2, which
 * AuthenticatorOtp aliases.
 */
namespace TalleRex.EnterpriseServer.Base.Users
{
    public enum UserPasswordRestoreType
    {
        Email = 0,
        Sms = 1,
        OneTimePassword = 2,
        AuthenticatorOtp = OneTimePassword
    }
}
