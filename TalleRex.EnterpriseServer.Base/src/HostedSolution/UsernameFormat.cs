/*
 * Username formats: Standard 1, AppendOrgId 2; 0 is unnamed.
 */
namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    public enum UsernameFormat
    {
        Standard = 1,
        AppendOrgId = 2,
    }
}
