/*
 * Purposes of an access token, numbered 1 to 4; 0 is unnamed.
 */
namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    public enum AccessTokenTypes
    {
        PasswordReset = 1,
        UserVerification = 2,
        UserVerificationAuthenticator = 3,
        UserVerificationWithoutHelpDesk = 4
    }
}
