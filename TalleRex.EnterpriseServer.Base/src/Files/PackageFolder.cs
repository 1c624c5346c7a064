/*
 * Folder of a package. IsStorageSpace is true only when StorageSpaceId is positive, and FinalPath
 * returns UncPath unless it is null, in which case it falls back to Path.
 */
namespace TalleRex.EnterpriseServer.Base.Files
{
    public class PackageFolder
    {
        public int PackageId { get; set; }
        public string Path { get; set; }
        public string UncPath { get; set; }
        public int StorageSpaceId { get; set; }
        public bool IsStorageSpace
        {
            get { return StorageSpaceId > 0; }
        }
        public string FinalPath
        {
            get { return (UncPath ?? Path); }
        }
    }
}
