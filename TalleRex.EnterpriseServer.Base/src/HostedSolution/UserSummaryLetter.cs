/*
 * Holds a letter's text together with a welcome email and email setup instructions for a user.
 */
namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    public class UserSummaryLetter
    {
        public string Letter { get; set; }
        public string WelcomeUserEmail { get; set; }
        public string EmailSetupInstructions { get; set; }
    }
}
