namespace TalleRex.EnterpriseServer.Base.StorageSpaces
{
    /// <summary>
    /// Migration of folder storage space.
    /// </summary>
    public class MigrationFolderStage
    {
        /// <summary>
        /// Identifier of stage.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Identifier of folder.
        /// </summary>
        public int FolderId { get; set; }

        /// <summary>
        /// Domain.
        /// </summary>
        public string Domain { get; set; }

        /// <summary>
        /// Identifier of storage space.
        /// </summary>
        public int StorageSpaceId { get; set; }
    }
}
