/*
 * Identifies a storage space and folder by id, with a search path and a search value.
 */
namespace TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces
{
    public class StorageSpaceFolderSearchRequest
    {
        public int StorageSpaceId { get; set; }
        public int StorageSpaceFolderId { get; set; }
        public string SearchPath { get; set; }
        public string SearchValue { get; set; }
    }
}
