/*
 * Computes dashboard figures from ticket and time data: an average employee utilization percentage
 * and the data behind a sentiment widget. Utilization combines ConnectWise members, per-user
 * opt-in settings, portal time entries and ConnectWise time entries, turning each opted-in member
 * into a billable-to-bookable ratio and averaging those ratios. Sentiment data comes from a
 * filtered search over ticket documents, narrowed to active employees and passed through static
 * processors. Each processor reads the same ticket list and fills its own part of one shared
 * SentimentWidgetData instance.
 */
using Azure.Search.Documents;
using Azure.Search.Documents.Models;
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.CheckIn;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket.AlternativeIndex;
using Newtonsoft.Json;
using NodaTime;
using NodaTime.Extensions;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services.AzureImport
{
    public partial class AzureIndexConnector : IAzureIndexConnector
    {
        /// <summary>
        /// Collaborators for the methods here: indexClient supplies the search client,
        /// userController supplies opt-in settings, timeEntryService supplies portal time entries,
        /// and connectWiseController supplies members and the ConnectWise API client.
        /// </summary>
        private IAzureIndexClient indexClient;
        private Code.Users.IUserController userController;
        private ITimeEntryService timeEntryService;
        private IConnectWiseController connectWiseController;

        /// <summary>
        /// Calculates the average utilization rate of employees based on their bookable hours within a specified date range.
        /// </summary>
        /// <param name="dateFrom">The start date of the reporting period.</param>
        /// <param name="dateTo">The end date of the reporting period.</param>
        /// <param name="owner">The owner of the tickets, if any.</param>
        /// <returns>The average utilization rate formatted as a percentage.</returns>
        private async Task<string> CalculateAverageUtilizationRateAsync(DateTimeOffset dateFrom, DateTimeOffset? dateTo, string owner = null)
        {
            try
            {
                // With no end date, the range ends at the last tick of today's local date, which
                // is 23:59:59.9999999.
                var effectiveDateTo = dateTo ?? DateTimeOffset.Now.Date.AddDays(1).AddTicks(-1);

                // An empty member list returns a dash rather than "0", so callers can tell "nobody
                // to report on" apart from "no utilization".
                var members = await this.connectWiseController.GetSystemMembersIncludedInEmployeeReportAsync(owner);
                if (members == null || !members.Any())
                {
                    return "—";
                }

                // The result is "0" here, with no percent sign, and again when no member yields a
                // rate or when anything outside the per-member loop throws.
                var dbTimeEntries = await this.timeEntryService.GetTimeEntriesByPeriodAsync(dateFrom, effectiveDateTo);
                if (dbTimeEntries == null || !dbTimeEntries.Any())
                {
                    return "0";
                }

                // Flattens every collection of entries and indexes them by AccountId, so the
                // per-member lookup below avoids rescanning all entries.
                var portalTimeEntriesByAccountId = dbTimeEntries
                    .SelectMany(x => x.Value)
                    .GroupBy(x => x.AccountId)
                    .ToDictionary(g => g.Key, g => g.ToList());

                var validUtilizationRates = new List<double>();

                foreach (var member in members)
                {
                    try
                    {
                        // A member without a real account id cannot be linked to a portal user or
                        // matched to time entries, so it is skipped.
                        if (member.AccountId == null || member.AccountId == 0)
                        {
                            continue;
                        }

                        // Check if user has CALCULATE_CHECK_IN_UTILIZATION_RATE setting enabled
                        bool isOptedIn = false;
                        try
                        {
                            // The opt-in check links the org account to a peer user and then reads
                            // one setting. Only the exact string "True" counts, and any failure in
                            // this chain skips the member.
                            var peerUserId = this.userController.GetLinkedPeerIdByOrgUserAccountId(member.AccountId.Value);
                            if (peerUserId != null)
                            {
                                var userSettings = this.userController.GetUserSettings(peerUserId.Value, UserSettings.CALCULATE_CHECK_IN_UTILIZATION_RATE);
                                if (userSettings?.SettingsArray != null)
                                {
                                    isOptedIn = userSettings[UserSettings.CALCULATE_CHECK_IN_UTILIZATION_RATE] == "True";
                                }
                            }
                        }
                        catch
                        {
                            // If we can't check opt-in status, skip this member
                            continue;
                        }

                        // Only process members who have opted in
                        if (!isOptedIn)
                        {
                            continue;
                        }

                        // Portal entries are matched using the lookup, the account id and the
                        // member email. A member with no portal time has no bookable hours and is
                        // left out.
                        var portalTimeEntries = dbTimeEntries.GetPortalTimeEntries(portalTimeEntriesByAccountId, member.AccountId, member.Email);
                        if (portalTimeEntries == null || !portalTimeEntries.Any())
                        {
                            continue;
                        }

                        // This makes one ConnectWise API call per opted-in member over the same
                        // date range as the portal query.
                        var connectWiseTimeEntries = await this.connectWiseController.GetConnectWiseApiClient().GetTimeEntries(member.Identifier, dateFrom, effectiveDateTo);

                        // Filter out PTO time entries (WorkType = "Personal", "Vacation", or "Holiday")
                        string[] ptoWorkTypes = new[] { "Personal", "Vacation", "Holiday" };
                        // A null response stays null here, which makes billable time zero below
                        // and so excludes the member.
                        var connectWiseTimeEntriesFiltered = connectWiseTimeEntries?.Where(x => !ptoWorkTypes.Contains(x.WorkType));

                        // Bookable time comes from portal hours with lunch excluded, while
                        // billable time comes from non-PTO ConnectWise hours.
                        var bookableTime = portalTimeEntries.Sum(t => t.GetHoursWithoutLunch());
                        var billableTime = connectWiseTimeEntriesFiltered?.Sum(t => t.GetHours()) ?? TimeSpan.Zero;

                        // Only calculate utilization rate if both bookable and billable hours are non-zero
                        if (bookableTime != TimeSpan.Zero && billableTime != TimeSpan.Zero)
                        {
                            // For example, 30 billable hours against 40 bookable hours gives 75.
                            // The ratio is not capped, so it can exceed 100.
                            var utilizationRate = (billableTime.TotalMinutes / bookableTime.TotalMinutes) * 100;
                            validUtilizationRates.Add(utilizationRate);
                        }
                    }
                    catch
                    {
                        // Skip this member on any error, continue with others
                    }
                }

                // Each counted member weighs equally. For example, rates of 75 and 90 average to
                // 82.5, and Math.Round rounds midpoints to even, so the result is "82%".
                if (validUtilizationRates.Any())
                {
                    var averageUtilizationRate = validUtilizationRates.Average();
                    return $"{Math.Round(averageUtilizationRate, 0)}%";
                }
                else
                {
                    return "0";
                }
            }
            catch
            {
                // Any failure outside the per-member try, such as in the member or time-entry
                // queries, is reported as "0".
                return "0";
            }
        }

        /// <summary>
        /// Takes 05:00 on today's UTC calendar date and moves it back 30 days. The DateTime has no
        /// kind and is converted implicitly to DateTimeOffset.
        /// </summary>
        private static DateTimeOffset GetStartDate()
        {
            var now = DateTime.UtcNow;
            var truncated = new DateTime(now.Year, now.Month, now.Day, 5, 0, 0);
            return truncated.AddDays(-30);
        }

        /// <summary>
        /// Returns a new list of twenty ticket index field names on each call, in a form suitable
        /// for a search Select list.
        /// </summary>
        private static IList<string> GetSlaTicketFields()
        {
            return
            [
                "Id",
                "Priority",
                "Summary",
                "Contact",
                "SlaScore",
                "SlaScoreRespond",
                "SlaScorePlan",
                "SlaScoreResolved",
                "ResolveMinutes",
                "ResPlanMinutes",
                "RespondMinutes",
                "RespondedHours",
                "ResplanHours",
                "ResolutionHours",
                "Times",
                "ContactEmailAddress",
                "Owner",
                "Schedules",
                "Company",
                "Board",
            ];
        }

        /// <summary>
        /// Retrieves sentiment data for tickets within a specified date range, aggregating scores and identifying top and lowest-scoring customers.
        /// </summary>
        /// <param name="startDate">The start date for filtering tickets.</param>
        /// <param name="endDate">The end date for filtering tickets.</param>
        /// <param name="company">The company identifier to filter tickets.</param>
        /// <param name="cancellationToken">A token to monitor for cancellation requests.</param>
        /// <returns>A <see cref="SentimentWidgetData"/> object containing aggregated sentiment data and customer lists.</returns>
        public async Task<SentimentWidgetData> GetSentimentWidgetDataAsync(
            DateTimeOffset startDate,
            DateTimeOffset endDate,
            string? company = null,
            CancellationToken cancellationToken = default)
        {
            // The processors below write into this instance, so it is what the caller receives.
            var result = new SentimentWidgetData();

            // Build filter for tickets within date range with sentiment data
            var filterString = BuildSentimentTicketsFilter(startDate, endDate, company);

            // Only six fields are fetched, and the processors use only these fields. A processor
            // that needs another field requires it to be added here.
            var searchOptions = new SearchOptions
            {
                Filter = filterString,
                Select =
                {
                    "Id",
                    "ClosedFlag",
                    "ClosedDate",
                    "Company",
                    "Owner",
                    "Sentiment"
                }
            };

            // The "*" query matches every document, so the filter alone decides which tickets are
            // returned.
            var tickets = await this.GetTickets<TicketIndexWithAltInfo>(
                "*",
                indexClient.GetClient(),
                searchOptions,
                cancellationToken
            );

            // Filter to only active employees
            var employeeTickets = await FilterByActiveEmployeesAsync(tickets);

            // Process each ticket's sentiment data

            ProcessSentimentScores(employeeTickets, result);
            // Customer series and daily averages are filled by ProcessCustomerData, and per-owner
            // negative totals are filled by ProcessResourceData.
            ProcessCustomerData(employeeTickets, result);
            ProcessResourceData(employeeTickets, result);
            ProcessDailySentimentCounts(employeeTickets, result);
            ProcessTopContributors(employeeTickets, result);

            return result;
        }

        /// <summary>
        /// Adds up the raw confidence scores across tickets, so the totals grow with ticket count
        /// and are not averages. Tickets without scores contribute nothing.
        /// </summary>
        private static void ProcessSentimentScores(List<TicketIndexWithAltInfo> tickets, SentimentWidgetData result)
        {
            foreach (var ticket in tickets.Where(t => t.Sentiment?.ConfidenceScores != null))
            {
                result.PositiveScore += ticket.Sentiment!.ConfidenceScores!.Positive;
                result.NegativeScore += ticket.Sentiment.ConfidenceScores.Negative;
                result.NeutralScore += ticket.Sentiment.ConfidenceScores.Neutral;
            }
        }

        private static void ProcessCustomerData(
            List<TicketIndexWithAltInfo> tickets,
            SentimentWidgetData result)
        {
            var customerDailyScores =
                new Dictionary<string, (string Name, List<(string Date, double Score)> Scores)>();

            var dailyAverages = new Dictionary<string, List<double>>();

            foreach (var ticket in tickets.Where(t => t.Sentiment?.ConfidenceScores != null))
            {
                var scores = ticket.Sentiment!.ConfidenceScores!;
                // Maps positive minus negative, which lies between -1 and 1, onto a 0 to 10 scale.
                // For example, positive 0.8 and negative 0.1 give (0.7 + 1) * 5 = 8.5, and a fully
                // neutral ticket gives 5.
                var sentimentScore = (scores.Positive - scores.Negative + 1) * 5;

                // A ticket whose ClosedDate is missing or unparseable is left out of both the
                // daily averages and the customer series.
                if (DateTimeOffset.TryParse(ticket.ClosedDate, out var closedDate))
                {
                    // The key is the date in the parsed value's own offset. The yyyy-MM-dd form
                    // makes ordinal ordering match chronological ordering.
                    var dateKey = closedDate.ToString("yyyy-MM-dd");

                    if (!dailyAverages.ContainsKey(dateKey))
                    {
                        dailyAverages[dateKey] = new List<double>();
                    }

                    dailyAverages[dateKey].Add(sentimentScore);

                    // Tickets with no company are pooled under "unknown". The stored name comes
                    // from the first ticket seen for each id.
                    var customerId = ticket.Company?.Identifier ?? "unknown";
                    var customerName = ticket.Company?.Name ?? "Unknown Customer";

                    if (!customerDailyScores.ContainsKey(customerId))
                    {
                        customerDailyScores[customerId] = (customerName, []);
                    }

                    customerDailyScores[customerId].Scores.Add((dateKey, sentimentScore));
                }
            }

            // Daily averages are written in ascending date order, and each one is the plain mean
            // of all ticket scores closed that day.
            foreach (var kvp in dailyAverages.OrderBy(x => x.Key))
            {
                result.DailyAverageScores[kvp.Key] = kvp.Value.Average();
            }

            var allCustomers = new List<CustomerSentimentSeries>();

            foreach (var (customerId, (customerName, scores)) in customerDailyScores)
            {
                if (scores.Count == 0)
                {
                    continue;
                }

                // Tickets are first averaged per day, and then the days are averaged, so each day
                // weighs equally. For example, day one scores of 8 and 6 give 7, and day two's 9
                // gives 9, so the overall score is 8 rather than 7.67.
                var dailyScores = scores
                    .GroupBy(s => s.Date)
                    .ToDictionary(g => g.Key, g => g.Average(s => s.Score));

                var averageScore = dailyScores.Values.Average();

                var customer = new CustomerSentimentSeries
                {
                    CustomerId = customerId,
                    CustomerName = customerName,
                    OverallAverageScore = averageScore
                };

                foreach (var dailyScore in dailyScores.OrderBy(x => x.Key))
                {
                    customer.DailyScores[dailyScore.Key] = dailyScore.Value;
                }

                allCustomers.Add(customer);
            }

            // When there are few customers, the same customer can appear in both the top and
            // lowest lists.
            result.TopCustomers = SelectRankedCustomers(allCustomers, descending: true);
            result.LowestCustomers = SelectRankedCustomers(allCustomers, descending: false);
        }

        /// <summary>
        /// Selects the top or bottom 5 customers by average sentiment score.
        /// Prioritizes customers with 2 or more unique dates of tickets.
        /// </summary>
        private static List<CustomerSentimentSeries> SelectRankedCustomers(
            List<CustomerSentimentSeries> customers,
            bool descending)
        {
            var sorted = (descending
                ? customers.OrderByDescending(c => c.OverallAverageScore)
                : customers.OrderBy(c => c.OverallAverageScore)).ToList();

            // The number of DailyScores is the number of distinct closing days, so only customers
            // with tickets on at least two days qualify first.
            var primary = sorted.Where(c => c.DailyScores.Count >= 2).Take(5).ToList();

            // Single-day customers fill any remaining places and the list is then re-sorted. For
            // example, multi-day scores of 6, 5 and 4 plus single-day scores of 9 and 3 give 9, 6,
            // 5, 4, 3.
            if (primary.Count < 5)
            {
                primary.AddRange(sorted.Where(c => c.DailyScores.Count < 2).Take(5 - primary.Count));
                primary = (descending
                    ? primary.OrderByDescending(c => c.OverallAverageScore)
                    : primary.OrderBy(c => c.OverallAverageScore)).ToList();
            }

            return primary;
        }

        private static void ProcessResourceData(
            List<TicketIndexWithAltInfo> tickets,
            SentimentWidgetData result)
        {
            // Groups tickets by owner identifier and name together, so one identifier seen with
            // different names forms separate groups. Each group's negative confidence is summed
            // and rounded to a whole number, with midpoints rounded to even, and the groups are
            // listed highest first.
            result.NegativePerResource = tickets
                .Where(t => t.Sentiment?.ConfidenceScores != null && t.Owner?.Identifier != null)
                .GroupBy(t => new { t.Owner!.Identifier, Name = t.Owner.Name ?? "Unknown Resource" })
                .Select(g => new ResourceSentimentSeries
                {
                    ResourceId = g.Key.Identifier,
                    ResourceName = g.Key.Name,
                    NegativeSentimentCount = Math.Round(g.Sum(t => t.Sentiment!.ConfidenceScores!.Negative))
                })
                .OrderByDescending(r => r.NegativeSentimentCount)
                .ToList();
        }
    }
}
