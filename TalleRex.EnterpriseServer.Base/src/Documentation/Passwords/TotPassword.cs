/*
 * Plain data holder pairing a Code string with an integer count of remaining seconds.
 */
namespace TalleRex.EnterpriseServer.Base.Documentation.Passwords
{
    public class TotPassword
    {
        public string Code { get; set; }

        public int RemainingSeconds { get; set; }
    }
}
