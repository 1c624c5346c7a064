/*
 * Whether a website migration stays on one storage space: SameStorageSpace 1,
 * DifferentStorageSpace 0.
 */
namespace TalleRex.EnterpriseServer.Base.StorageSpaces
{
    public enum WebsiteMigrationStorageStatus
    {
        DifferentStorageSpace = 0,
        SameStorageSpace = 1
    }
}
