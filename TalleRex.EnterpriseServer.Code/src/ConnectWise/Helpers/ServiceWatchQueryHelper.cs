using System.Linq;
using TalleRex.EnterpriseServer.Code.ConnectWise.Services.AzureImport;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Helpers;

/// <summary>
/// OData filter construction for the Service Watch ticket queries.
/// </summary>
public static class ServiceWatchQueryHelper
{
    /// <summary>
    /// Builds the Service Watch OData filter: a ticket-ID match when <paramref name="ticketIds"/>
    /// is supplied, otherwise the board match, which excludes sub-tickets and project records.
    /// </summary>
    /// <param name="boards">Board names to match (used when no explicit ticket-ID list is given).</param>
    /// <param name="ticketIds">Optional explicit ticket-ID list that overrides the board filter.</param>
    /// <returns>The OData filter expression.</returns>
    public static string GetServiceWatchConditions(string[] boards, IList<int>? ticketIds = null)
    {
        // An explicit ticket list wins outright, with no board, parent-ticket or record-type
        // filtering.
        if (ticketIds is { Count: > 0 })
        {
            return string.Join(" or ", ticketIds.Select(id => $"Id eq '{AzureSearchFilter.Escape(id)}'"));
        }

        // With no usable boards this base filter alone is returned, matching top-level non-project
        // tickets on every board.
        string boardFilter = "ParentTicketId eq null and RecordType ne 'Project'";

        if (boards != null)
        {
            var validBoards = boards.Where(b => !string.IsNullOrEmpty(b)).ToArray();
            if (validBoards.Length > 0)
            {
                // Names are trimmed and escaped before quoting; empty entries were dropped above
                // so no "eq ''" clause appears.
                string boardConditions = string.Join(" or ", validBoards.Select(b => $"Board/Name eq '{AzureSearchFilter.Escape(b.Trim())}'"));
                boardFilter += $" and ({boardConditions})";
            }
        }

        return boardFilter;
    }
}
