using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.o365;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.MailboxArchiving.ApiClients
{
    /// <summary>
    /// Resolves a mailbox, walks its folder tree, pages item IDs for a single
    /// folder, then converts a batch of item IDs to exportable MIME streams.
    /// </summary>
    public interface IGraphMailboxExportClient
    {
        /// <summary>
        /// Must be called first; the mailbox type changes how the mailbox is resolved.
        /// </summary>
        Task<GraphMailbox> GetMailboxAsync(string userPrincipalName, ExchangeOnlineMailboxType type,
            CancellationToken ct = default);

        /// <summary>
        /// Returns the flat list of every folder in <paramref name="mailbox"/>.
        /// </summary>
        Task<List<GraphMailboxFolder>> GetAllFoldersAsync(GraphMailbox mailbox,
            CancellationToken ct = default);

        /// <summary>
        /// Fetches one page of item IDs for <paramref name="folder"/>.
        /// Pass <c>null</c> for <paramref name="nextLink"/> to start from page one;
        /// pass a previously returned link to follow subsequent pages.
        /// </summary>
        Task<(List<string> ItemIds, string NextLink)> GetItemIdsPageAsync(GraphMailboxFolder folder,
            string nextLink, int pageSize, CancellationToken ct = default);

        /// <summary>
        /// Converts a batch of item IDs in <paramref name="folder"/> to exportable MIME streams.
        /// </summary>
        Task<List<GraphExportedItem>> ExportItemsAsync(GraphMailboxFolder folder,
            IReadOnlyCollection<string> itemIds, CancellationToken ct = default);
    }
}
