/*
 * Builds sentiment and skill-score summaries from tickets held in an Azure AI Search index. Two
 * static helpers take an already loaded ticket list and fill fields of a SentimentWidgetData:
 * per-day sums of sentiment confidence scores, and the five customers with the most positive and
 * most negative tickets. The negative-sentiment query and the skill-score average each build an
 * OData filter string, fetch every match through the GetAllTickets overloads, then filter and
 * reshape the results in memory. Both GetAllTickets overloads share one loop that advances Skip by
 * the page size until a short page arrives or the skip ceiling is passed.
 */
using Azure;
using Azure.Core;
using Azure.Search.Documents;

using Azure.Search.Documents.Models;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket.AlternativeIndex;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket.Sentiments;
using TalleRex.EnterpriseServer.Code.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services.AzureImport
{
    public partial class AzureIndexConnector : IAzureIndexConnector
    {
        /// <summary>
        /// Sums confidence scores per closing day rather than counting tickets, so each count is a
        /// rounded sum of fractions: three tickets on one day with positive scores 0.4, 0.3 and 0.5
        /// give 1.2, so PositiveCount is 1. Tickets with no confidence scores or an unparseable
        /// ClosedDate are left out.
        /// </summary>
        private static void ProcessDailySentimentCounts(
            List<TicketIndexWithAltInfo> tickets,
            TalleRex.EnterpriseServer.Base.ConnectWise.SentimentWidgetData result)
        {
            var sentimentTickets = tickets.Where(t => t.Sentiment?.ConfidenceScores != null);
            var dailyGroups = new Dictionary<string, (double Positive, double Neutral, double Negative)>();

            foreach (var t in sentimentTickets)
            {
                // The parsed value keeps its own offset, so the day key is the calendar date in
                // that offset, not in UTC.
                if (DateTimeOffset.TryParse(t.ClosedDate, out var dt))
                {
                    // The zero-padded year-month-day key sorts as text in date order, which lets
                    // the OrderBy on the key produce a chronological list.
                    var dayKey = dt.ToString("yyyy-MM-dd");
                    if (!dailyGroups.ContainsKey(dayKey))
                        dailyGroups[dayKey] = (0, 0, 0);

                    var scores = t.Sentiment!.ConfidenceScores!;
                    dailyGroups[dayKey] = (
                        dailyGroups[dayKey].Positive + scores.Positive,
                        dailyGroups[dayKey].Neutral + scores.Neutral,
                        dailyGroups[dayKey].Negative + scores.Negative
                    );
                }
            }

            result.DailySentimentCounts = dailyGroups
                .OrderBy(x => x.Key)
                .Select(x => new TalleRex.EnterpriseServer.Base.ConnectWise.DailySentimentCount
                {
                    Date = x.Key,
                    PositiveCount = (int)Math.Round(x.Value.Positive),
                    NeutralCount = (int)Math.Round(x.Value.Neutral),
                    NegativeCount = (int)Math.Round(x.Value.Negative)
                }).ToList();
        }

        /// <summary>
        /// A ticket counts as positive or negative by whichever confidence score is larger, and a
        /// tie counts toward neither. Tickets without a Company are grouped under "unknown", and
        /// each customer's name is taken from the first ticket seen for that identifier.
        /// </summary>
        private static void ProcessTopContributors(
            List<TicketIndexWithAltInfo> tickets,
            TalleRex.EnterpriseServer.Base.ConnectWise.SentimentWidgetData result)
        {
            var sentimentTickets = tickets.Where(t => t.Sentiment?.ConfidenceScores != null);
            var contributorStats = new Dictionary<string, (string Name, int PositiveCount, int NegativeCount)>();

            foreach (var t in sentimentTickets)
            {
                var scores = t.Sentiment!.ConfidenceScores!;
                var customerId = t.Company?.Identifier ?? "unknown";
                var customerName = t.Company?.Name ?? "Unknown Customer";
                if (!contributorStats.ContainsKey(customerId))
                    contributorStats[customerId] = (customerName, 0, 0);

                var current = contributorStats[customerId];
                // Example: positive 0.6 and negative 0.3 adds one positive; equal scores change
                // nothing.
                if (scores.Positive > scores.Negative)
                    contributorStats[customerId] = (current.Name, current.PositiveCount + 1, current.NegativeCount);
                else if (scores.Negative > scores.Positive)
                    contributorStats[customerId] = (current.Name, current.PositiveCount, current.NegativeCount + 1);
            }

            // Only customers with at least one ticket on that side appear, at most five, and equal
            // counts are not ordered by any other field.
            result.TopPositiveContributors = contributorStats
                .Where(x => x.Value.PositiveCount > 0)
                .OrderByDescending(x => x.Value.PositiveCount)
                .Take(5)
                .Select(x => new TalleRex.EnterpriseServer.Base.ConnectWise.TopContributorSentiment
                {
                    CustomerId = x.Key,
                    CustomerName = x.Value.Name,
                    PositiveSentimentCount = x.Value.PositiveCount,
                    NegativeSentimentCount = x.Value.NegativeCount
                }).ToList();

            result.TopNegativeContributors = contributorStats
                .Where(x => x.Value.NegativeCount > 0)
                .OrderByDescending(x => x.Value.NegativeCount)
                .Take(5)
                .Select(x => new TalleRex.EnterpriseServer.Base.ConnectWise.TopContributorSentiment
                {
                    CustomerId = x.Key,
                    CustomerName = x.Value.Name,
                    PositiveSentimentCount = x.Value.PositiveCount,
                    NegativeSentimentCount = x.Value.NegativeCount
                }).ToList();
        }

        /// <summary>
        /// Returns closed tickets in the date range, optionally for one company, whose negative
        /// confidence exceeds the positive one. The list is run through
        /// FilterByActiveEmployeesAsync, then sorted with the lowest 0-to-10 SentimentScore first
        /// and later ClosedDate first among equal scores.
        /// </summary>
        public async Task<List<TalleRex.EnterpriseServer.Base.ConnectWise.NegativeSentimentTicket>> GetNegativeSentimentTicketsAsync(
            DateTimeOffset startDate,
            DateTimeOffset endDate,
            string? company = null,
            CancellationToken cancellationToken = default)
        {
            var filter = BuildSentimentTicketsFilter(startDate, endDate, company);

            // Only the Select list of these options is passed on; the paging call builds a fresh
            // SearchOptions for each page.
            var options = new SearchOptions
            {
                Filter = filter,
                Select = { "Id", "Summary", "ClosedDate", "Company", "Owner", "Contact", "ContactName", "ContactEmailAddress", "Sentiment" }
            };

            // Fetched through GetAllTickets paging, so every matching ticket is returned.
            var tickets = await GetAllTickets<TicketIndexWithAltInfo>(filter, options.Select, null, cancellationToken);
            return (await FilterByActiveEmployeesAsync(tickets))
                .Where(t => t.Sentiment?.ConfidenceScores != null)
                .Where(t => t.Sentiment!.ConfidenceScores!.Negative > t.Sentiment.ConfidenceScores.Positive)
                .Select(MapToNegativeSentimentTicket)
                .OrderBy(t => t.SentimentScore)
                .ThenByDescending(t => t.ClosedDate)
                .ToList();
        }

        /// <summary>
        /// A null or empty company adds no company clause; otherwise the value is trimmed and
        /// escaped before being quoted into the filter.
        /// </summary>
        private static string BuildSentimentTicketsFilter(DateTimeOffset startDate, DateTimeOffset endDate, string? company)
        {
            // Field names come from nameof so they follow property renames. Both ends of the range
            // are inclusive, and dates are converted to UTC and written with a literal Z.
            var filter = $"{nameof(TicketIndexWithAltInfo.ClosedFlag)} eq true" +
                $" and {nameof(TicketIndexWithAltInfo.ClosedDate)} ge '{startDate.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ")}'" +
                $" and {nameof(TicketIndexWithAltInfo.ClosedDate)} le '{endDate.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ")}'" +
                " and Sentiment/Result ne null";
            if (!string.IsNullOrEmpty(company))
                filter += $" and Company/Identifier eq '{AzureSearchFilter.Escape(company.Trim())}'";
            return filter;
        }

        private static TalleRex.EnterpriseServer.Base.ConnectWise.NegativeSentimentTicket MapToNegativeSentimentTicket(TicketIndexWithAltInfo ticket)
        {
            var scores = ticket.Sentiment!.ConfidenceScores!;
            // Rescales positive minus negative from the range -1..1 to 0..10, for example positive
            // 0.1 and negative 0.8 give (0.1 - 0.8 + 1) * 5 = 1.5. Because only tickets with
            // negative above positive reach this method, the score is always below 5.
            var sentimentScore = (scores.Positive - scores.Negative + 1.0) * 5.0;

            return new TalleRex.EnterpriseServer.Base.ConnectWise.NegativeSentimentTicket
            {
                TicketId = ticket.Id,
                Summary = ticket.Summary,
                CustomerName = ticket.Company?.Name ?? "Unknown",
                ContactName = ticket.ContactName ?? ticket.Contact?.Name ?? "",
                ContactEmail = ticket.ContactEmailAddress ?? "",
                OwnerName = ticket.Owner?.Name ?? "",
                ClosedDate = ticket.ClosedDate,
                PositiveScore = Math.Round(scores.Positive, 2),
                NeutralScore = Math.Round(scores.Neutral, 2),
                NegativeScore = Math.Round(scores.Negative, 2),
                SentimentScore = Math.Round(sentimentScore, 1)
            };
        }

        /// <summary>
        /// Calculates the average skill score per member over tickets with a selected
        /// skill score whose <c>ScoredDate</c> falls within the trailing <paramref name="days"/> window.
        ///
        /// <para>The member filter is applied inside the <c>SkillScores/any(...)</c> nested
        /// collection via <c>search.in(...)</c>, and every match is drained via
        /// <see cref="GetAllTickets{T}(string, CancellationToken, int)"/> pagination.</para>
        /// </summary>
        public async Task<Dictionary<string, double>> GetAverageSkillScoresAsync(
            string[] memberIdentifiers,
            int days = 30,
            CancellationToken cancellationToken = default)
        {
            // A null or empty member list returns an empty dictionary without querying the index.
            if (memberIdentifiers == null || memberIdentifiers.Length == 0)
                return new Dictionary<string, double>();

            // Azure's datetime literal grammar is ISO-8601; the cutoff is written
            // with millisecond precision.
            var cutoff = DateTimeOffset.UtcNow.AddDays(-days);
            // With days = 30 the cutoff is exactly 30 days before the current UTC time, down to
            // the millisecond, and it is written unquoted as a datetime literal.
            var cutoffIso = cutoff.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
            var escapedMembers = memberIdentifiers.Select(m => AzureSearchFilter.Escape(m));
            // The identifiers are joined with the same '|' delimiter that is passed as the third
            // argument of search.in.
            var memberList = string.Join("|", escapedMembers);

            // A single `search.in` clause (no trailing `|`) combined with the
            // selection and date conditions inside the nested `any(...)`.
            var filter = $"SkillScores/any(s: search.in(s/SkillScoreMemberIdentifier, '{memberList}', '|') " +
                         $"and s/IsSelected eq true and s/ScoredDate ge {cutoffIso})";

            // The filter selects whole tickets that have at least one qualifying score, but each
            // ticket returns its full SkillScores list, so the member, value and selection checks
            // are repeated below.
            var tickets = await GetAllTickets<TicketSkillScoresProjection>(filter, cancellationToken, SlaQueryPageSize);

            // Per-member arithmetic mean across every selected SkillScore the
            // member has on any in-window ticket.
            var memberSet = new HashSet<string>(memberIdentifiers);
            // Scores with no value are left out of the mean rather than counted as zero, and a
            // member with no qualifying rows has no key in the result.
            var rows = tickets
                .Where(t => t.SkillScores != null)
                .SelectMany(t => t.SkillScores!)
                .Where(s => s.SkillScoreMemberIdentifier != null
                         && s.SkillScore.HasValue
                         && s.IsSelected == true
                         && memberSet.Contains(s.SkillScoreMemberIdentifier!));

            // Plain average of the remaining values, for example scores 3, 4 and 5 give 4.0.
            // Identifiers must match exactly, because the HashSet and the grouping both use the
            // default string comparer.
            return rows.GroupBy(s => s.SkillScoreMemberIdentifier!)
                       .ToDictionary(g => g.Key, g => g.Average(s => s.SkillScore!.Value));
        }

        /// <summary>
        /// Drains every ticket that matches <paramref name="filter"/> by paging
        /// `Size = pageSize` while it's the full page, returning the materialized
        /// <typeparamref name="T"/> list. Only the Id and SkillScores fields are selected.
        ///
        /// <para>Terminates on either a short page (size &lt; pageSize) or the
        /// <see cref="MaxTicketDrainSkip"/> Skip ceiling. When the ceiling is hit,
        /// logs a warning via TaskManager so a pathologically-large filter produces
        /// a signal rather than a silent truncation.</para>
        /// </summary>
        private async Task<List<T>> GetAllTickets<T>(string filter, CancellationToken cancellationToken, int pageSize = SlaQueryPageSize)
        {
            // Uses a fixed Id and SkillScores projection with no ordering.
            return await GetAllTickets<T>(filter, new[] { "Id", "SkillScores" }, null, cancellationToken, pageSize);
        }

        /// <summary>
        /// Page-drain generalization of <see cref="GetAllTickets{T}(string, CancellationToken, int)"/>
        /// that accepts an explicit Select-projection and optional OrderBy.
        /// </summary>
        private async Task<List<T>> GetAllTickets<T>(string filter, IEnumerable<string> selectFields, string? orderBy, CancellationToken cancellationToken, int pageSize = SlaQueryPageSize)
        {
            // Results from every page accumulate here and are returned when a short page arrives
            // or when the skip ceiling is passed.
            var all = new List<T>();
            var skip = 0;
            while (true)
            {
                // The check runs before each request, so the pages fetched so far are kept and
                // returned instead of being discarded.
                if (skip > MaxTicketDrainSkip)
                {
                    var cap = new InvalidOperationException(
                        $"GetAllTickets: filter matched more than {skip} documents, exceeding Azure AI Search's " +
                        $"paging ceiling ($skip <= {MaxTicketDrainSkip}). Truncating.");
                    // The exception object only carries the message for the warning; it is never
                    // thrown, and the method returns the truncated list normally.
                    _taskManager.WriteWarning(cap, $"GetAllTickets: result set exceeded Azure Search's paging ceiling. Filter: {filter}", Array.Empty<string>());
                    break;
                }
                var options = new SearchOptions
                {
                    Filter = filter,
                    Size = pageSize,
                    Skip = skip
                };
                // Select and OrderBy are read-only collection properties on SearchOptions, so the
                // fields are added one at a time.
                foreach (var f in selectFields) options.Select.Add(f);
                if (!string.IsNullOrEmpty(orderBy)) options.OrderBy.Add(orderBy);

                // The "*" search text matches every document, so the filter alone decides which
                // tickets come back.
                var page = await GetTickets<T>("*", _index.GetClient(), options, cancellationToken);
                all.AddRange(page);

                // A full page always triggers another request, so an exact multiple of the page
                // size ends with an empty page: with a page size of 1000 and 2000 matches, three
                // requests are made.
                if (page.Count < pageSize)
                    break;

                skip += pageSize;
            }
            return all;
        }
    }
}
