/*
 * Whether a website migration uses the same service (1) or a different one (0).
 */
namespace TalleRex.CoreEnterpriseServer.Base.HostedSolution
{
    public enum WebsiteMigrationServiceStatus
    {
        DifferentService = 0,
        SameService = 1
    }
}
