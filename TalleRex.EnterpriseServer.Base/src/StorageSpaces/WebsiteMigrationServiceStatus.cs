/*
 * Whether a website migration stays on one service: SameService 1, DifferentService 0.
 */
namespace TalleRex.EnterpriseServer.Base.StorageSpaces
{
    public enum WebsiteMigrationServiceStatus
    {
        DifferentService = 0,
        SameService = 1
    }
}
