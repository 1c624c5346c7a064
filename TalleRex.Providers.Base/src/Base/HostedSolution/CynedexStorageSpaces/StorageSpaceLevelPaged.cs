/*
 * Pairs an array of levels with a record count.
 */
namespace TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces
{
    public class StorageSpaceLevelPaged
    {
        public int RecordsCount { get; set; }
        public StorageSpaceLevel[] Levels { get; set; }
    }
}
