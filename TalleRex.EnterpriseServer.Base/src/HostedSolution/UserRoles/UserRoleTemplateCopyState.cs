/*
 * Names three template copy states, 0 to 2, two of them with aliases.
 */
namespace TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles
{
    /// <summary>
    /// Implicit values from 0.
    /// </summary>
    public enum UserRoleTemplateCopyState
    {
        Matches,

        Changed,

        Unknown,

        /// <summary>
        /// UpToDate and Matches are both 0.
        /// </summary>
        UpToDate = Matches,

        Modified = Changed
    }
}
