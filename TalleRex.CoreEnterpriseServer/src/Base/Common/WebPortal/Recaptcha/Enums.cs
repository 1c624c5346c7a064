/*
 * Enums for reCAPTCHA widget size, challenge type and verification outcome; UnknownError is 0, so
 * an unset result reads as an unknown error.
 */
namespace TalleRex.CoreEnterpriseServer.Base.Common.WebPortal.Recaptcha
{
    public enum RecaptchaDataSize
    {
        Normal = 0,
        Compact = 1
    }

    public enum RecaptchaDataType
    {
        Image = 0,
        Audio = 1
    }

    public enum RecaptchaVerificationResult
    {
        UnknownError = 0,
        Success = 1,
        IncorrectCaptchaSolution = 2,
        InvalidCookieParameters = 3,
        InvalidPrivateKey = 4,
        NullOrEmptyCaptchaSolution = 5,
        ChallengeNotProvided = 6,
        NullOrEmptyPrivateKey = 7
    }
}
