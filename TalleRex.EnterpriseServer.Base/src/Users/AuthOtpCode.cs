/*
 * Pairs a one-time code string with an integer count of remaining seconds.
 */
namespace TalleRex.EnterpriseServer.Base.Users
{
    public class AuthOtpCode
    {
        public string Code { get; set; }
        public int RemainingSeconds { get; set; }
    }
}
