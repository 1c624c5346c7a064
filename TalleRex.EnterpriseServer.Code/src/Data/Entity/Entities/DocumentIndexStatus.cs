namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// Represents the current indexing status of a document, used by the incremental sync system.
    /// Documents are examined change detection is performed in order to avoid unnecessary re-indexing.
    /// </summary>
    public enum DocumentIndexStatus
    {
        /// <summary>
        /// Document has been discovered but not yet indexed.
        /// </summary>
        Pending = 0,

        /// <summary>
        /// Document has been successfully indexed and is up to date.
        /// </summary>
        Indexed = 1,

        /// <summary>
        /// Document indexing failed and needs to be retried.
        /// </summary>
        Failed = 2,

        /// <summary>
        /// Document was skipped (too large, unsupported type, etc.).
        /// </summary>
        Skipped = 3,

        /// <summary>
        /// Document has been deleted from OneDrive and index entry should be removed.
        /// </summary>
        Deleted = 4
    }
}
