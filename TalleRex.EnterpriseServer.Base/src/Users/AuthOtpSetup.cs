/*
 * Pairs a one-time-code secret string with a setup URL string.
 */
namespace TalleRex.EnterpriseServer.Base.Users
{
    public class AuthOtpSetup
    {
        public string Secret { get; set; }
        public string Url { get; set; }
    }
}
