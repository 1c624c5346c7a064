/*
 * Pairs an array of storage spaces with a record count.
 */
namespace TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces
{
    public class StorageSpacesPaged
    {
        public int RecordsCount { get; set; }
        public StorageSpace[] Spaces { get; set; }
    }
}
