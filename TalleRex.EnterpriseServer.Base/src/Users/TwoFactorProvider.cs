namespace TalleRex.EnterpriseServer.Base.Users
{
    /// <summary>
    /// None = 0 means two-factor is off. Providers start at 1.
    /// </summary>
    public enum TwoFactorProvider
    {
        /// <summary>No provider chosen: the user's own preferred provider applies.</summary>
        Undefined = -1,
        None = 0,
        EmailCode = 1,
        OneTimePassword = 2,
        SmsCode = 3,
        // The names ScreenConnectHelperController gives the same providers.
        Email = EmailCode,
        Sms = SmsCode,
        // The names the sign-in controllers give.
        Unknown = Undefined,
        AuthenticatorOtp = OneTimePassword,
        Authenticator = OneTimePassword
    }
}
