/*
 * Record linking a folder ID to a domain and a storage space ID.
 */
namespace TalleRex.CoreEnterpriseServer.Base.StorageSpaces
{
    public class MigrationFolderStage
    {
		public int Id { get; set; }
		public int FolderId { get; set; }
		public string Domain { get; set; }
		public int StorageSpaceId { get; set; }
    }
}
