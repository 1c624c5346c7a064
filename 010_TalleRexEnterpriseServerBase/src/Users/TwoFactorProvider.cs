namespace TalleRex.EnterpriseServer.Base.Users
{
    /// <summary>
    /// None = 0 means two-factor is off. Providers start at 1.
    /// </summary>
    public enum TwoFactorProvider
    {
        None = 0,
        EmailCode = 1,
        OneTimePassword = 2,
        SmsCode = 3
    }
}
