using TalleRex.EnterpriseServer.Base.o365;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.MailboxArchiving.ApiClients
{
    /// <summary>
    /// What the export job needs from Graph, as an interface so the job is testable.
    /// </summary>
    public interface IGraphMailboxExportClient : IDisposable
    {
        /// <summary>
        /// Resolves a mailbox to its Graph id.
        /// For the archive mailbox the <c>apiRoot</c> is <c>/beta</c>, else <c>/v1.0</c>.
        /// </summary>
        /// <returns>null when Graph has no id for that type (archive not provisioned)</returns>
        Task<GraphMailbox> GetMailboxAsync(string userPrincipalName, ExchangeOnlineMailboxType type,
            CancellationToken ct = default);

        /// <summary>
        /// The full folder tree, child folders included.
        /// </summary>
        Task<List<GraphMailboxFolder>> GetAllFoldersAsync(GraphMailbox mailbox, CancellationToken ct = default);

        /// <summary>
        /// One page of the $select=id enumeration.  A null <paramref name="nextLink"/>
        /// starts at page one with the given page size; the next link is returned
        /// exactly as Graph gives it.
        /// </summary>
        Task<(List<string> ItemIds, string NextLink)> GetItemIdsPageAsync(GraphMailboxFolder folder,
            string nextLink, int pageSize, CancellationToken ct = default);

        /// <summary>
        /// One <c>ExportItems</c> call for up to <see cref="GraphMailboxExportClient.ExportBatchSize"/> ids.
        /// Per-item failures are reported in the result, never thrown, and a folder
        /// that has moved is followed to the URL the error names.
        /// </summary>
        Task<List<GraphExportedItem>> ExportItemsAsync(GraphMailboxFolder folder,
            IReadOnlyCollection<string> itemIds, CancellationToken ct = default);
    }

    /// <summary>The mailbox GUID and which Graph root serves it.</summary>
    /// <param name="ApiRoot"><c>/v1.0</c> for the primary, <c>/beta</c> for the archive.</param>
    public sealed record GraphMailbox(string Id, string ApiRoot, bool IsArchive);

    /// <summary>
    /// One folder from the tree walk.  <see cref="MailboxUrl"/> is the mailbox route
    /// the folder's own calls go to.
    /// </summary>
    public sealed record GraphMailboxFolder(
        string MailboxUrl,
        string Id,
        string ParentFolderId,
        string DisplayName,
        string FolderClass,
        string WellKnownName,
        int TotalItemCount,
        int ChildFolderCount);
}
