/*
 * Two-valued enums telling whether a website migration keeps the same service and the same storage
 * space.
 */
namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    public enum WebsiteMigrationServiceStatus
    {
        DifferentService = 0,
        SameService = 1
    }

    public enum WebsiteMigrationStorageStatus
    {
        DifferentStorageSpace = 0,
        SameStorageSpace = 1
    }
}
