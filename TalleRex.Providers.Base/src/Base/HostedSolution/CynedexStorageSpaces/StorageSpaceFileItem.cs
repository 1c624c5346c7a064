/*
 * Links a file's id and name to the storage path and folder name it belongs to.
 */
namespace TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces
{
    public class StorageSpaceFileItem
    {
        public int Id { get; set; }
        public string FileName { get; set; }
        public string StoragePath { get; set; }
        public string FolderName { get; set; }
    }
}
