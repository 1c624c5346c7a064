/*
 * Names three user properties by the numbers 1 to 3, leaving 0 unused.
 */
namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    /// <summary>
    /// Numbered from 1.
    /// </summary>
    public enum UserProperty
    {
        HireDate = 1,
        BirthDate = 2,
        AgentPassword = 3
    }
}
