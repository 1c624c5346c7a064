/*
 * Pairs bytes actually used with free disk space in bytes.
 */
namespace TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces
{
    public class StorageSpaceUssage
    {
        public long ActuallyUsedInBytes { get; set; }
        public long DiskFreeSpaceInBytes { get; set; }
    }
}
