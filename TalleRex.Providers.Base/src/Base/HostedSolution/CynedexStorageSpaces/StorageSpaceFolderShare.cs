/*
 * Holds a share's name with its local path and UNC path.
 */
namespace TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces
{
    public class StorageSpaceFolderShare
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public string UncPath { get; set; }
    }
}
