/*
 * Pairs a file count with a total size in bytes for one folder.
 */
namespace TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces
{
    public class FolderStats
    {
        public int FilesCount { get; set; }
        public long SizeInBytes { get; set; }
    }
}
