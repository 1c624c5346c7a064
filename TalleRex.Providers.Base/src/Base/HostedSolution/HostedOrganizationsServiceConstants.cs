/*
 * Setting-name strings for privileged access management, grouped in a nested static class; being
 * const, their values are copied into referencing code at compile time.
 */
namespace TalleRex.Providers.Base.HostedSolution
{
    public static class HostedOrganizationsServiceConstants
    {
        public static class PrivilegedAccessManagementSettings
        {
            // Enable/disable PAM
            public const string PAMEnabled = "PrivilegedAccessManagementEnabled";
            // Set the domain name.
            public const string PAMDomainName = "PrivilegedAccessManagementDomainName";
        }
    }
}
