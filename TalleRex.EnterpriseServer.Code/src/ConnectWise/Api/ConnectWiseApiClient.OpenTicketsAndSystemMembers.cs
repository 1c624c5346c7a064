/*
 * Computes ConnectWise ticket statistics for dashboards and lists ConnectWise system members. Most
 * methods first read the CONNECT_WISE_POLICY user setting and turn it into condition strings for
 * open or all tickets, then fetch the tickets and count, group or bucket them in memory. Several
 * methods fetch project tickets too, map them with EsMapper.ToTicket and append them to the
 * service tickets before aggregating. Owner and company identifiers go through
 * ConnectWiseCondition.SingleQuoted before they are spliced into quoted conditions.
 */
using ConnectWiseProxy;
using ConnectWiseProxy.GeneratedProxy;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Code.ConnectWise.Helpers;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models;
using TalleRex.EnterpriseServer.Code.ConnectWise.Services.Models;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Api;

public partial class ConnectWiseApiClient
{
    /// <summary>
    /// Builds a score dictionary for one owner identifier from seven queries that run at the same
    /// time. The policy setting is read before the owner is validated.
    /// </summary>
    public async Task<IDictionary<ConnectWiseApiTicketScores, double>> GetTicketsCountByUserIdAsync(string owner)
    {
        var userPolicy = _userController.Value.GetUserSettings(1, 1, UserSettings.CONNECT_WISE_POLICY);
        var openConditions = GetConditionForOpenTickets(userPolicy);

        // An empty owner throws before any query starts.
        if (string.IsNullOrEmpty(owner))
        {
            throw new Exception("Connect Wise identifier is not valid.");
        }

        // Day bounds come from local DateTime.Now, not from UtcNow.
        var beginTimeUtc = DateTime.Now.GetDayStart();
        var endTimeUtc = DateTime.Now.GetDayEnd();
        // Cutoff for the two-day counts: only open tickets entered before the start of the day two
        // days ago qualify.
        var beginTwoDaysAgo = beginTimeUtc.AddDays(-2);

        var ticketsTask = GetTicketsAsync(openConditions + " AND owner/identifier = '" + ConnectWiseCondition.SingleQuoted(owner) + "'",
            "id,summary,company,status,resources,actualHours,priority,_info");

        // Today's start minus 29 days gives a 30-calendar-day window that includes today.
        var ticketsLastMonthTask = GetTicketsAsync($"{GetConditionForAllTickets(userPolicy)} AND dateEntered >= [{beginTimeUtc.AddDays(-29).ToCwDate()}] AND owner/identifier = '{ConnectWiseCondition.SingleQuoted(owner)}'");

        // resources = null selects the owner's open tickets with no resource assigned.
        var ticketsNotAssignedTask = GetTicketsAsync(openConditions + " AND owner/identifier = '" + ConnectWiseCondition.SingleQuoted(owner) + "' AND resources = null");

        // Only id, mergedParentTicket and owner are requested, because these results are only
        // counted after merged tickets are removed.
        var ticketsCreatedTodayTask = GetTicketsAsync($"{GetConditionForAllTickets(userPolicy)} AND owner/identifier = '{ConnectWiseCondition.SingleQuoted(owner)}' AND dateEntered >= [{beginTimeUtc.ToCwDate()}] AND dateEntered < [{endTimeUtc.ToCwDate()}]", "id,mergedParentTicket,owner");

        var ticketsResolvedTodayTask = GetTicketsAsync($"{GetConditionForAllTickets(userPolicy)} AND owner/identifier = '{ConnectWiseCondition.SingleQuoted(owner)}' AND closedDate >= [{beginTimeUtc.ToCwDate()}] AND closedDate < [{endTimeUtc.ToCwDate()}]", "id,mergedParentTicket,owner");

        // Schedule entries are not filtered by owner. They only count for tickets whose Id matches
        // an entry's ObjectId.
        var scheduledTask = GetScheduleEntriesAsync("dateStart > [" + DateTime.Now.ToCwDate() + "]");

        // Covers seven days from today's start minus 6, for this member, on the policy boards.
        // Entries whose timeEnd equals 1900-01-01 are excluded.
        var timeEntriesTask = GetTimeEntriesAsync(
            GetConditionBoards(userPolicy, $"dateEntered > [{beginTimeUtc.AddDays(-6).ToCwDate()}] AND " +
                                           $"timeEnd != [{new DateTime(1900, 1, 1):yyyy-MM-ddTHH:mm:ssZ}] AND " +
                                           $"member/identifier = '{ConnectWiseCondition.SingleQuoted(owner)}'", "ticketBoard"));

        // Every task is already running. WhenAll waits for all of them and throws if any fails, so
        // the awaits below only read finished results.
        await Task.WhenAll([ticketsTask, ticketsLastMonthTask, ticketsNotAssignedTask, ticketsCreatedTodayTask, ticketsResolvedTodayTask, timeEntriesTask, scheduledTask]);

        var tickets = await ticketsTask;
        var ticketsLastMonth = await ticketsLastMonthTask;
        var ticketsNotAssigned = await ticketsNotAssignedTask;
        // Tickets merged into a parent are skipped, so each merged group counts once.
        var ticketsCreatedToday = (await ticketsCreatedTodayTask).Count(x => x.MergedParentTicket == null);
        var ticketsResolvedToday = (await ticketsResolvedTodayTask).Count(x => x.MergedParentTicket == null);
        var timeEntries = await timeEntriesTask;
        // The HashSet makes each ticket lookup below constant time.
        var scheduledObjectIds = new HashSet<int?>((await scheduledTask).Select(se => se.ObjectId));

        // The working-day count is the divisor for the daily ticket average.
        var month = GetWorkingDays(DateTime.Today.AddDays(-30), DateTime.Today);
        // Sum over nullable hours skips nulls, and the result is divided by the total entry count.
        // For example, hours of 1.5, 2 and 0.5 give 4 / 3 = 1.33.
        var averageTimeSpentOnTicket = timeEntries.Any() ? timeEntries.Sum(x => x.ActualHours)!.Value / timeEntries.Count : 0;
        var scheduledTicketsCount = tickets.Count(t => scheduledObjectIds.Contains(t.Id));

        // SHEDULED is the scheduled share of open tickets, scaled by TicketSummaryMaxLength. A
        // nonzero scheduled count implies at least one open ticket, so the division cannot be by
        // zero. STATUS_LAST_DAY can be negative. The monthly average doubles the per-working-day
        // rate: 44 tickets over 22 days gives 4. A ticket whose entered date fails to parse is
        // left out of both two-day counts.
        return new Dictionary<ConnectWiseApiTicketScores, double>
        {
            { ConnectWiseApiTicketScores.STATUS_OPEN, tickets.Count },
            { ConnectWiseApiTicketScores.STATUS_CREATED, ticketsCreatedToday },
            { ConnectWiseApiTicketScores.STATUS_RESOLVED, ticketsResolvedToday },
            { ConnectWiseApiTicketScores.STATUS_NOT_ASSIGNED, ticketsNotAssigned.Count },
            { ConnectWiseApiTicketScores.STATUS_LAST_DAY, ticketsCreatedToday - ticketsResolvedToday },
            { ConnectWiseApiTicketScores.SHEDULED, scheduledTicketsCount > 0 ? Convert.ToInt32(Math.Round(scheduledTicketsCount / (decimal)tickets.Count * TicketSummaryMaxLength, 0)) : 0 },
            { ConnectWiseApiTicketScores.AVERAGE_TIME_SPENT_EVERY_TICKET_LAST_WEEK, averageTimeSpentOnTicket > 0 ? Math.Round(averageTimeSpentOnTicket, 2) : 0 },
            { ConnectWiseApiTicketScores.AVERAGE_TICKETS_BY_DAY_LAST_MONTH, ticketsLastMonth.Count > 0 ? Math.Round(ticketsLastMonth.Count / (double)month * 2, 2) : 0 },
            { ConnectWiseApiTicketScores.STATUS_EMERGENCY, tickets.Count(x => x.Priority.Name.Contains("Emergency")) },
            { ConnectWiseApiTicketScores.STATUS_EMERGENCY_TWO_DAYS, tickets.Count(x => DateTime.TryParse(x._info[InfoKeyDateEntered], out var result) && result < beginTwoDaysAgo && x.Priority.Name.Contains("Emergency")) },
            { ConnectWiseApiTicketScores.STATUS_PRIOTITY2_HIGH, tickets.Count(x => x.Priority.Name.Contains("Priority 2 - High")) },
            { ConnectWiseApiTicketScores.STATUS_PRIOTITY2_HIGH_TWO_DAYS, tickets.Count(x => DateTime.TryParse(x._info[InfoKeyDateEntered], out var result) && result < beginTwoDaysAgo && x.Priority.Name.Contains("Priority 2 - High")) }
        };
    }

    /// <summary>
    /// Counts the resolved tickets of the user's ConnectWise company for each of the last seven
    /// days, keyed by weekday.
    /// </summary>
    public async Task<IDictionary<DayOfWeek, int>> GetResolvedTicketsWeekCountAsync(int userId)
    {
        // A zero id is rejected before the user lookup.
        if (userId == 0)
        {
            throw new Exception("User id is not valid.");
        }

        var user = _userController.Value.GetUser(userId);
        var userPolicy = _userController.Value.GetUserSettings(1, 1, UserSettings.CONNECT_WISE_POLICY);

        // The company identifier is required because every query below filters on it.
        if (string.IsNullOrEmpty(user.ConnectWiseCompanyId))
        {
            throw new Exception("Connect Wise company identifier is not valid.");
        }

        // set today 5 o'clock for valid dates format
        var startDate = DateTime.Now;
        // Buckets run from 05:00 to 05:00. The window starts at 05:00 six days ago and ends at
        // 05:00 tomorrow, so it spans seven buckets.
        var today = new DateTime(startDate.Year, startDate.Month, startDate.Day, 5, 0, 0);
        var beginDate = today.AddDays(-6);
        var endDate = today.AddDays(1);

        // The identifier is trimmed so surrounding spaces don't end up inside the quoted
        // condition.
        var companyId = user.ConnectWiseCompanyId.Trim();

        // Despite the variable name, this fetch covers the whole seven-day window.
        var ticketsResolvedToday = await GetTicketsAsync($"{GetConditionForAllTickets(userPolicy)} AND company/identifier = '{ConnectWiseCondition.SingleQuoted(companyId)}' AND closedDate >= [{beginDate.ToCwDate()}] AND closedDate < [{endDate.ToCwDate()}]", "id,mergedParentTicket,closedDate,company");

        // Add project tickets to the list for the calculation
        var projectTicketsResolvedToday = await GetProjectTicketsAsync(GetConditionBoards(userPolicy, $"company/identifier = '{ConnectWiseCondition.SingleQuoted(companyId)}' AND closedDate >= [{beginDate.ToCwDate()}] AND closedDate < [{endDate.ToCwDate()}]"), "id,closedDate,company");
        // Mapped project tickets are appended so that both kinds share the closed-date bucketing.
        ticketsResolvedToday.AddRange(projectTicketsResolvedToday.ToList(EsMapper.ToTicket));
        
        // A ClosedDate that fails to parse becomes DateTime.MinValue, which falls in no bucket, so
        // that ticket is dropped.
        var closedDates = ticketsResolvedToday.Where(x => x.MergedParentTicket == null).Select(x =>
        {
            DateTime.TryParse(x.ClosedDate, out var closedDate);
            return closedDate;
        }).ToList();

        var dictionary = new Dictionary<DayOfWeek, int>();
        // The loop runs seven times and writes each weekday key once. If today is Wednesday, the
        // keys run from Thursday to Wednesday, and the Wednesday bucket covers Wednesday 05:00 to
        // Thursday 05:00.
        for (var date = beginDate; date < endDate; date = date.AddDays(1))
        {
            dictionary[date.DayOfWeek] = closedDates.Count(dateTime => dateTime >= date && dateTime < date.AddDays(1));
        }

        return dictionary;
    }

    /// <summary>
    /// Counts open service and project tickets per company name, with the busiest companies first.
    /// </summary>
    public async Task<IDictionary<string, int>> GetOpenTicketsCountAsync()
    {
        var userPolicy = _userController.Value.GetUserSettings(1, 1, UserSettings.CONNECT_WISE_POLICY);

        var conditions = GetConditionForOpenTickets(userPolicy);
        var tickets = await GetTicketsAsync(conditions, "id,summary,company,status");

        // Add project tickets to the list for the calculation
        var projectConditions = GetConditionForOpenProjectTickets(userPolicy);
        var projectTickets = await GetProjectTicketsAsync(projectConditions, "id,summary,company,status");
        tickets.AddRange(projectTickets.ToList(EsMapper.ToTicket));

        // The first dictionary does the counting. The second is filled in descending count order.
        return tickets.GroupBy(x => x.Company.Name).ToDictionary(x => x.Key, y => y.Count()).OrderByDescending(x => x.Value).ToDictionary(x => x.Key, y => y.Value);
    }

    /// <summary>
    /// Counts open service and project tickets per type, subtype and item, with the largest groups
    /// first.
    /// </summary>
    public async Task<IEnumerable<ConnectWiseTicketType>> GetOpenTicketTypesAsync()
    {
        var userPolicy = _userController.Value.GetUserSettings(1, 1, UserSettings.CONNECT_WISE_POLICY);

        var conditions = GetConditionForOpenTickets(userPolicy);
        var tickets = await GetTicketsAsync(conditions, "id,summary,company,status,type,subtype,item");

        // Add project tickets to the list for the calculation
        var projectConditions = GetConditionForOpenProjectTickets(userPolicy);
        var projectTickets = await GetProjectTicketsAsync(projectConditions, "id,summary,company,status,type,subtype,item");
        tickets.AddRange(projectTickets.ToList(EsMapper.ToTicket));

        // Filter tickets with missing type, subtype or item
        var filtered = tickets.Where(t => t.Type != null && t.SubType != null && t.Item != null);
        
        // The anonymous key makes groups compare by the three names together.
        return filtered
            .GroupBy(t => new { TypeName = t.Type.Name, SubTypeName = t.SubType.Name, Item = t.Item.Name })
            .OrderByDescending(g => g.Count())
            .Select(g => new ConnectWiseTicketType() 
            { 
                Type = g.Key.TypeName,
                SubType = g.Key.SubTypeName,
                Item = g.Key.Item,
                Count = g.Count() 
            })
            .ToList();
    }
    
    /// <summary>
    /// Returns the id and last-updated info of open tickets matching the condition built from
    /// startDate.
    /// </summary>
    public async Task<List<TicketLastUpdate>> GetAllOpenTicketIdsAsync(string startDate)
    {
        // Only the id and _info/lastUpdated fields are requested, which keeps each page small.
        var tickets = await GetTicketsAsync(GetConditionForAllOpenTickets(startDate), "id,_info/lastUpdated");
        return tickets.ToList(EsMapper.ToTicketLastUpdate);
    }
    
    /// <summary>
    /// Lists active members that have an identifier, limited to one identifier when owner is given.
    /// </summary>
    public async Task<IEnumerable<Member>> GetSystemMembers(string owner = null)
    {
        var conditions = "Identifier != null AND (InactiveFlag == null OR InactiveFlag == false)";
        if (!string.IsNullOrEmpty(owner))
        {
            conditions += " AND Identifier = '" + ConnectWiseCondition.SingleQuoted(owner) + "'";
        }

        // GetAllPagesAsync calls the lambda with each page number and page size and gathers all
        // the members.
        var response = await RequestHelper.GetAllPagesAsync<Member>(async (page, pageSize) => 
            await _connectwiseApi.GetSystemMembersAsync(
                conditions, 
                string.Empty, string.Empty, string.Empty, "Identifier,PrimaryEmail,OfficeEmail,MobileEmail,HomeEmail,FirstName,LastName", 
                page, pageSize, null, 
                _clientId));
        
        return response;
    }
    
    /// <summary>
    /// Unlike GetSystemMembers, this has no inactive filter, so inactive members are included. Only
    /// the identifier and email fields are requested.
    /// </summary>
    public async Task<IEnumerable<Member>> GetAllSystemMemberEmails()
    {

        var response = await RequestHelper.GetAllPagesAsync<Member>(async (page, pageSize) => 
            await _connectwiseApi.GetSystemMembersAsync(
                "Identifier != null", 
                string.Empty, 
                string.Empty, 
                string.Empty, 
                "Identifier,PrimaryEmail,OfficeEmail,MobileEmail,HomeEmail", 
                page, 
                pageSize, 
                null, 
                _clientId));
        
        return response;
    }
}
