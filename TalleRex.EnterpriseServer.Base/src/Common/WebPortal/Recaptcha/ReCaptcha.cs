namespace TalleRex.EnterpriseServer.Base.Common.WebPortal.Recaptcha
{
    /// <summary>
    /// Normal is 0, the default size.
    /// </summary>
    public enum RecaptchaDataSize
    {
        Normal, Compact
    }

    public enum RecaptchaDataType
    {
        Image,
        Audio
    }

    /// <summary>
    /// UnknownError is 0, so a result that was never set does not read as Success.
    /// </summary>
    public enum RecaptchaVerificationResult
    {
        UnknownError,
        Success,
        IncorrectCaptchaSolution,
        InvalidCookieParameters,
        InvalidPrivateKey,
        NullOrEmptyCaptchaSolution,
        ChallengeNotProvided,
        NullOrEmptyPrivateKey,
        Captcha_Valid = Success // the name the portal's sign-in screens read a passed captcha by
    }
}
