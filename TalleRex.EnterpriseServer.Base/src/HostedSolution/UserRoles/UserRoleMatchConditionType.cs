namespace TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles
{
    /// <summary>
    /// Identifies the role-template matching field used by a condition row.
    /// </summary>
    public enum UserRoleMatchConditionType
    {
        /// <summary>
        /// Explicit values keep stored condition rows stable.
        /// </summary>
        JobTitle = 0,
        Department = 1,
        Location = 2
    }
}
