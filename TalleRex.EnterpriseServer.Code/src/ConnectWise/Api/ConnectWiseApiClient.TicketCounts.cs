/*
 * Computes ConnectWise ticket statistics and per-owner ticket counts by building ConnectWise
 * condition strings and passing them to the GetTicketsAsync, GetProjectTicketsAsync,
 * GetScheduleEntriesAsync and GetTimeEntriesAsync helpers of this partial class. Each public
 * method first reads the ConnectWise policy settings through _userController and derives its base
 * condition from them. GetTicketsCountAsync starts ten queries at once and folds their results
 * into one score dictionary. The owner methods run one query per owner identifier, at most ten at
 * a time, and collect counts in a concurrent dictionary, reporting progress and errors to
 * _taskManager.
 */
using System.Collections.Concurrent;
using ConnectWiseProxy.GeneratedProxy;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Api;

public partial class ConnectWiseApiClient
{
    /// <summary>
    /// Returns one numeric value per ConnectWiseApiTicketScores key, combining service tickets and
    /// project tickets wherever both are queried.
    /// </summary>
    public async Task<IDictionary<ConnectWiseApiTicketScores, double>> GetTicketsCountAsync()
    {
        var todayDayStart = DateTime.Now.GetDayStart();
        var todayDayEnd = DateTime.Now.GetDayEnd();
        // Tickets entered before this moment count toward the "last two days" emergency and high
        // scores, and a ticket whose _info date entered fails to parse is left out of them.
        // Priority matching is a substring test on the priority name.
        var beginTwoDaysAgo = todayDayStart.AddDays(-2);

        var cwUserSettings =
            _userController.Value.GetUserSettings(1, 1, UserSettings.CONNECT_WISE_POLICY);
        // Only the fields read later are requested: resources for the unassigned count, priority
        // for the emergency and high counts, and _info for the date entered.
        var openTicketsTask = GetTicketsAsync(GetConditionForOpenTickets(cwUserSettings),
            "id,summary,company,status,resources,actualHours,priority,_info");
        var openProjectTicketsTask = GetProjectTicketsAsync(GetConditionForOpenProjectTickets(cwUserSettings),
            "id,summary,company,status,resources,actualHours,priority,_info");
        // The last-month window starts 29 days before the start of today, so it covers today plus
        // the 29 days before it.
        var ticketsLastMonthTask = GetTicketsAsync(GetConditionForAllTickets(cwUserSettings) +
                                                   " AND dateEntered >= [" + todayDayStart.AddDays(-29).ToCwDate() +
                                                   "]");
        var projectTicketsLastMonthTask = GetProjectTicketsAsync(GetConditionForOpenProjectTickets(cwUserSettings) +
                                                                 " AND _info/dateEntered >= [" +
                                                                 todayDayStart.AddDays(-29).ToCwDate() + "]");
        // The lower bound is inclusive and the upper bound exclusive. Only id and
        // mergedParentTicket are fetched because this result is only counted.
        var ticketsCreatedTodayTask = GetTicketsAsync(
            $"{GetConditionForAllTickets(cwUserSettings)} AND dateEntered >= [{todayDayStart.ToCwDate()}] AND dateEntered < [{todayDayEnd.ToCwDate()}]",
            "id,mergedParentTicket");
        var projectTicketsCreatedTodayTask = GetProjectTicketsAsync(
            $"{GetConditionForOpenProjectTickets(cwUserSettings)} AND _info/dateEntered >= [{todayDayStart.ToCwDate()}] AND _info/dateEntered < [{todayDayEnd.ToCwDate()}]",
            "id");
        var ticketsResolvedTodayTask = GetTicketsAsync(
            $"{GetConditionForAllTickets(cwUserSettings)} AND closedDate >= [{todayDayStart.ToCwDate()}] AND closedDate < [{todayDayEnd.ToCwDate()}]",
            "id,mergedParentTicket,resources");
        var projectTicketsResolvedTodayTask = GetProjectTicketsAsync(
            GetConditionBoards(cwUserSettings, $"closedDate >= [{todayDayStart.ToCwDate()}] AND closedDate < [{todayDayEnd.ToCwDate()}]"),
            "id");
        // Schedule entries starting after the current time supply the object ids used for the
        // projected score.
        var scheduledTask = GetScheduleEntriesAsync("dateStart > [" + DateTime.Now.ToCwDate() + "]");
        // Keeps time entries entered within roughly the last week whose timeEnd differs from the
        // fixed 1900-01-01 value.
        var timeEntriesTask = GetTimeEntriesAsync(GetConditionBoards(cwUserSettings,
            $"dateEntered > [{todayDayStart.AddDays(-6).ToCwDate()}] AND timeEnd != [{new DateTime(1900, 1, 1):yyyy-MM-ddTHH:mm:ssZ}]",
            "ticketBoard"));
        // All ten requests run concurrently. If any of them fails, this await throws and no scores
        // are returned. The awaits below only read results that are already complete.
        await Task.WhenAll(openTicketsTask, openProjectTicketsTask, ticketsLastMonthTask, projectTicketsLastMonthTask,
            ticketsCreatedTodayTask, projectTicketsCreatedTodayTask, ticketsResolvedTodayTask,
            projectTicketsResolvedTodayTask, scheduledTask, timeEntriesTask);
        var tickets = await openTicketsTask;
        var projectTickets = await openProjectTicketsTask;
        var ticketsLastMonth = await ticketsLastMonthTask;
        var projectTicketsLastMonth = await projectTicketsLastMonthTask;
        // Tickets merged into a parent ticket are excluded, so a merged pair counts once.
        var ticketsCreatedToday = (await ticketsCreatedTodayTask).Count(x => x.MergedParentTicket == null);
        var projectTicketsCreatedToday = (await projectTicketsCreatedTodayTask).Count;
        var ticketsResolvedToday = (await ticketsResolvedTodayTask).Count(x => x.MergedParentTicket == null);
        // A resolved ticket counts as unassigned when it has no parent ticket and its resources
        // field is null.
        var ticketsResolvedTodayUnassigned = (await ticketsResolvedTodayTask).Count(x =>
            x.MergedParentTicket == null && x.Resources == null);
        var projectTicketsResolvedToday = (await projectTicketsResolvedTodayTask).Count;
        var timeEntries = await timeEntriesTask;

        // Project tickets are mapped to the ticket type and appended, so every later count over
        // tickets and ticketsLastMonth includes both kinds.
        tickets.AddRange(projectTickets.ToList(EsMapper.ToTicket));
        ticketsLastMonth.AddRange(projectTicketsLastMonth.ToList(EsMapper.ToTicket));
        // TicketsProjected is the share of open tickets whose Id appears among these object ids,
        // multiplied by TicketSummaryMaxLength and rounded to an integer. For example, 3 matches
        // out of 12 open tickets gives 0.25 times that constant. With no open tickets the score is
        // 0.
        var scheduledObjectIds = new HashSet<int?>((await scheduledTask).Select(se => se.ObjectId));
        // TicketsAverage divides the last-month ticket count by this working-day count, multiplies
        // by 2 and rounds to two decimals. For example, 40 tickets over 20 working days gives 4.0.
        var businessDaysCount = GetWorkingDays(DateTime.Today.AddDays(-30), DateTime.Today);
        // This is the mean ActualHours per time entry. For example, entries of 1.5, 2 and 2.5
        // hours give 6 / 3 = 2.0, and no entries give 0.
        var avgResolutionTimeHours = timeEntries.Any() ? timeEntries.Sum(x => x.ActualHours)!.Value / timeEntries.Count : 0;
        
        var ticketsCreatedTotal = ticketsCreatedToday + projectTicketsCreatedToday;
        var ticketsResolvedTotal = ticketsResolvedToday + projectTicketsResolvedToday;
        // UnclosedTickets is created minus resolved for today and can be negative. For example, 5
        // created and 8 resolved gives -3.
        return new Dictionary<ConnectWiseApiTicketScores, double>
        {
            { ConnectWiseApiTicketScores.TicketsToday, tickets.Count },
            { ConnectWiseApiTicketScores.TicketsCreatedToday, ticketsCreatedTotal },
            { ConnectWiseApiTicketScores.TicketsResolvedToday, ticketsResolvedTotal },
            { ConnectWiseApiTicketScores.TicketsResolvedTodayUnassigned, ticketsResolvedTodayUnassigned },
            { ConnectWiseApiTicketScores.UnclosedTickets, ticketsCreatedTotal - ticketsResolvedTotal },
            { ConnectWiseApiTicketScores.TicketsUnassigned, tickets.Count(x=>x.Resources == null) },
            {
                ConnectWiseApiTicketScores.TicketsProjected,
                tickets.Count == 0 ? 0 :
                Convert.ToInt32(Math.Round(tickets.Count(t => scheduledObjectIds.Contains(t.Id)) / (decimal)tickets.Count *
                    TicketSummaryMaxLength,0))
            },
            { ConnectWiseApiTicketScores.TicketsResolutionTime, avgResolutionTimeHours > 0 ? Math.Round(avgResolutionTimeHours, 2) : 0 },
            {
                ConnectWiseApiTicketScores.TicketsAverage,
                Math.Round(ticketsLastMonth.Count / (double)businessDaysCount * 2, 2)
            },
            {
                ConnectWiseApiTicketScores.TicketsEmergency,
                tickets.Count(x => x.Priority.Name.Contains("Emergency"))
            },
            {
                ConnectWiseApiTicketScores.TicketsEmergencyLastTwoDays,
                tickets.Count(x => DateTime.TryParse(x._info[InfoKeyDateEntered], out var dateEntered) &&
                                   dateEntered < beginTwoDaysAgo && x.Priority.Name.Contains("Emergency"))
            },
            {
                ConnectWiseApiTicketScores.TicketsHigh,
                tickets.Count(x => x.Priority.Name.Contains("Priority 2 - High"))
            },
            {
                ConnectWiseApiTicketScores.TicketsHighLastTwoDays,
                tickets.Count(x => DateTime.TryParse(x._info[InfoKeyDateEntered], out var dateEntered) &&
                                   dateEntered < beginTwoDaysAgo && x.Priority.Name.Contains("Priority 2 - High"))
            },
        };
    }

    /// <summary>
    /// Counts open tickets per owner identifier that also match the given contact email, and
    /// returns a map keyed by identifier.
    /// </summary>
    public async Task<IDictionary<string, int>> GetTicketCountsForMembersByContactEmailBatchAsync(
        List<string> ownerIdentifiersIds, string contactEmail)
    {
        // The task scope is disposed when the method exits, after either return or rethrow.
        using var task = _taskManager.StartTask("CONNECT_WISE", "GetTicketCountsForMembersByContactEmail",
            $"{ownerIdentifiersIds.Count} members");
        _taskManager.WriteParameter("ids", string.Join(", ", ownerIdentifiersIds));
        try
        {
            var cwUserSettings =
                _userController.Value.GetUserSettings(1, 1, UserSettings.CONNECT_WISE_POLICY);
            var baseCondition = GetConditionForOpenTickets(cwUserSettings);
            var countByIdentifier = new ConcurrentDictionary<string, int>();
            // At most ten owner queries run at once, so results are written to a
            // ConcurrentDictionary rather than a plain dictionary.
            await Parallel.ForEachAsync(ownerIdentifiersIds, new ParallelOptions { MaxDegreeOfParallelism = 10 },
                async (ownerIdentifier, ct) =>
                {
                    List<string> parameters = [];
                    // A blank base condition is skipped, so the joined filter never starts with "
                    // AND ".
                    if (!string.IsNullOrWhiteSpace(baseCondition))
                        parameters.Add(baseCondition);
                    parameters.Add($"owner/identifier = '{ConnectWiseCondition.SingleQuoted(ownerIdentifier)}'");
                    parameters.Add($"contactEmailAddress = '{ConnectWiseCondition.SingleQuoted(contactEmail)}'");
                    var filter = string.Join(" AND ", parameters);

                    _taskManager.Write(
                        $"Getting ticket count for owner '{ownerIdentifier}' with contact email '{contactEmail}'. Filter: {filter}");
                    var tickets = await GetTicketsAsync(filter);
                    _taskManager.Write($"Found {tickets.Count} tickets for owner '{ownerIdentifier}'");
                    // TryAdd keeps the first count stored for an identifier, so a duplicated
                    // identifier still yields one entry. An empty input list yields an empty map.
                    countByIdentifier.TryAdd(ownerIdentifier, tickets.Count);
                });
            return countByIdentifier;
        }
        catch (Exception e)
        {
            // A failure for any owner ends the whole batch. The exception is logged and then
            // rethrown to the caller.
            _taskManager.WriteError(e);
            throw;
        }
    }

    /// <summary>
    /// Returns the open tickets of one owner that match the contact email, converted through
    /// ConvertTicket.
    /// </summary>
    public async Task<IList<ConnectWiseApiTicket>> GetOpenedTicketsForMemberByContactEmailAsync(string ownerIdentifier,
        string contactEmail)
    {
        using var task = _taskManager.StartTask("CONNECT_WISE",
            nameof(GetOpenedTicketsForMemberByContactEmailAsync), $"{ownerIdentifier} members");
        _taskManager.WriteParameter("id", string.Join(", ", ownerIdentifier));
        try
        {
            var cwUserSettings =
                _userController.Value.GetUserSettings(1, 1, UserSettings.CONNECT_WISE_POLICY);
            var baseCondition = GetConditionForOpenTickets(cwUserSettings);
            List<string> parameters = [];
            if (!string.IsNullOrWhiteSpace(baseCondition))
                parameters.Add(baseCondition);
            parameters.Add($"owner/identifier = '{ConnectWiseCondition.SingleQuoted(ownerIdentifier)}'");
            parameters.Add($"contactEmailAddress = '{ConnectWiseCondition.SingleQuoted(contactEmail)}'");
            var filter = string.Join(" AND ", parameters);

            _taskManager.Write(
                $"Getting ticket count for owner '{ownerIdentifier}' with contact email '{contactEmail}'. Filter: {filter}");
            // Only the id field is requested, so the converted tickets carry little beyond their
            // id.
            var tickets = await GetTicketsAsync(filter, "id");
            _taskManager.Write(
                $"Found {tickets.Count}, {string.Join(',', tickets)} tickets for owner '{ownerIdentifier}'");
            return tickets.Select(x=>ConvertTicket(x)).ToList();
        }
        catch (Exception e)
        {
            _taskManager.WriteError(e);
            throw;
        }
    }
    
    /// <summary>
    /// Counts open tickets per owner, optionally limited to allowed boards and excluding restricted
    /// boards.
    /// </summary>
    public async Task<IDictionary<string, int>> GetOpenedTicketsCountByOwnersBatchAsync(List<string> ownersIdentifiers,
        List<int>? boardsToRestrict, List<int>? boardsToAllow)
    {
        var cwUserSettings =
            _userController.Value.GetUserSettings(1, 1, UserSettings.CONNECT_WISE_POLICY);
        var openTicketsCondition = GetConditionForOpenTickets(cwUserSettings);
        var countByIdentifier = new ConcurrentDictionary<string, int>();
        var options = new ParallelOptions { MaxDegreeOfParallelism = 10 };

        await Parallel.ForEachAsync(ownersIdentifiers, options, async (ownerIdentifier, _) =>
        {
            var parameters = new List<string>
                { openTicketsCondition, $"owner/identifier = '{ConnectWiseCondition.SingleQuoted(ownerIdentifier)}'" };
            // A null or empty board list adds no clause. For example, boardsToAllow [3, 7] adds
            // "board/id IN (3,7)".
            if (boardsToAllow?.Any() == true)
                parameters.Add($"board/id IN ({string.Join(",", boardsToAllow)})");
            if (boardsToRestrict?.Any() == true)
                parameters.Add($"board/id NOT IN ({string.Join(",", boardsToRestrict)})");
            var filter = string.Join(" AND ", parameters);
            try
            {
                _taskManager.Write($"Getting tickets count for {ownerIdentifier}, filter: {filter}");

                var tickets = await GetTicketsAsync(filter);
                _taskManager.Write($"Found {tickets.Count} tickets");
                countByIdentifier.TryAdd(ownerIdentifier, tickets.Count);
            }
            catch (Exception e)
            {
                // Errors are caught per owner, so one failing owner is logged and left out of the
                // result while the other owners still complete.
                _taskManager.WriteError(e, $"Error for {ownerIdentifier}: {e.Message}");
            }
        });

        // Owners whose query failed are missing from this map, so callers must not assume every
        // requested identifier is present.
        return countByIdentifier;
    }
}
