namespace TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles
{
    /// <summary>
    /// Identifies how a template setting compares with the organization's own tenant/settings.
    /// </summary>
    public enum UserRoleComparisonStatus
    {
        /// <summary>
        /// Implicit values from 0.
        /// </summary>
        Same,

        OnlyInTemplate,

        OnlyInOrganization,

        Different,

        NotFoundInTenant
    }
}
