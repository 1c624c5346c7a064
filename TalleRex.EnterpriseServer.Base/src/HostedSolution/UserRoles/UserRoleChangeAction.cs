namespace TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles
{
    /// <summary>
    /// Implicit values from 0.
    /// </summary>
    public enum UserRoleChangeAction
    {
        Add,
        Remove,
        Set,
        // Sets the permission and removes the user's other levels on the folder or list (the role's change preview).
        RemoveOthers
    }
}
