namespace TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles
{
    /// <summary>
    /// Implicit values from 0.
    /// </summary>
    public enum UserRoleChangeAction
    {
        Add,
        Remove,
        Set
    }
}
