using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Azure.Search.Documents;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.ConnectWise.Helpers;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket.AlternativeIndex;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services.AzureImport
{
    // The parts of AzureIndexConnector read the constructor's fields and a few helpers under other names; these point at them,
    // and add the old-ticket helpers the parts call.
    public partial class AzureIndexConnector
    {
        private readonly Common.SecurityContext _securityContext;

        private IAzureIndexClient _client => _index;
        private IUserController _userSettingsService => _userController;
        private ITaskManager _logger => _taskManager;

        private Task<List<TicketIndexWithAltInfo>> FilterByActiveEmployeesAsync(List<TicketIndexWithAltInfo> tickets) =>
            ExcludedNonEmployeeWatchQueueOwner(tickets);

        /// <summary>
        /// The owner is one whole entry of Resources, as the index's search.in owner condition matches it.
        /// </summary>
        private static bool MatchesOwner(TicketIndex ticket, string owner) =>
            (ticket.Resources ?? string.Empty)
                .Split(ResourcesDelimiters, StringSplitOptions.RemoveEmptyEntries)
                .Any(r => r.Trim() == owner.Trim());

        /// <summary>
        /// Current: open tickets entered in the range that are now older than oldTicketAgeDays;
        /// Exceeded: those of them whose age crossed the threshold inside the range.
        /// </summary>
        private async Task<(IReadOnlyList<TicketIndex> Current, IReadOnlyList<TicketIndex> Exceeded)> GetOldTicketCandidatesAsync(
            DateTimeOffset from, DateTimeOffset to, int oldTicketAgeDays, string owner, CancellationToken cancellationToken)
        {
            var (_, old) = await GetOpenTicketsSplitByAge(owner, from, to, oldTicketAgeDays, cancellationToken);
            var exceeded = old
                .Where(t => ParseIndexDate(t.DateEntered) is DateTimeOffset entered
                    && entered.AddDays(oldTicketAgeDays) >= from && entered.AddDays(oldTicketAgeDays) <= to)
                .ToList();
            return (old, exceeded);
        }

        /// <summary>
        /// Number of open tickets on the monitored boards entered more than oldTicketAgeDays ago, whatever the range.
        /// </summary>
        private async Task<int> GetOldTicketBacklogCountAsync(int oldTicketAgeDays, CancellationToken cancellationToken)
        {
            var userSettings = _userController.GetUserSettings(1, 1, UserSettings.CONNECT_WISE_POLICY);
            var boards = userSettings?[UserSettings.CONNECT_WISE_POLICY_CURRENT_TICKET_COUNT_BOARD]?.Split(',') ?? [];
            var closedTicketStatuses = userSettings?[UserSettings.CONNECT_WISE_POLICY_CLOSED_TICKET_STATUSES];
            var cutoff = DateTimeOffset.UtcNow.AddDays(-oldTicketAgeDays).ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);

            var filter = $"{ServiceWatchQueryHelper.GetServiceWatchConditions(boards)} and ClosedFlag eq false" +
                         $" and {nameof(TicketIndex.DateEntered)} le '{AzureSearchFilter.Escape(cutoff)}'";
            if (!string.IsNullOrEmpty(closedTicketStatuses))
            {
                filter += " and " + string.Join(" and ", closedTicketStatuses.Split(',')
                    .Select(s => $"Status/Name ne '{AzureSearchFilter.Escape(s.Trim())}'"));
            }

            var options = new SearchOptions { Filter = filter, Size = 0, IncludeTotalCount = true };
            var response = await _index.GetClient().SearchAsync<TicketIndex>("*", options, cancellationToken);
            return (int)(response.Value.TotalCount ?? 0);
        }
    }
}
