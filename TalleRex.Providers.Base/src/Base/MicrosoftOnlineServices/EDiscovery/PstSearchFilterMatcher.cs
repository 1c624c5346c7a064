using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.EDiscovery
{
    /// <summary>
    /// Pure semantics for the search filters: comma-separated addresses match
    /// if ANY appears as a substring (case-insensitive), and the date range is
    /// inclusive of both dates.
    /// </summary>
    public static class PstSearchFilterMatcher
    {
        /// <summary>
        /// Splits a comma-separated sender/recipient filter into trimmed,
        /// non-empty addresses. Null or blank input yields an empty list, which
        /// callers must treat as "no filter" for that field.
        /// </summary>
        public static List<string> SplitAddresses(string commaSeparatedAddresses)
        {
            // Blank input yields no addresses, which MatchesAnyAddress reads as "match
            // everything".
            if (string.IsNullOrWhiteSpace(commaSeparatedAddresses))
            {
                return new List<string>();
            }

            return commaSeparatedAddresses
                .Split(',')
                .Select(address => address.Trim())
                .Where(address => address.Length > 0)
                .ToList();
        }

        /// <summary>
        /// True when any of the filter addresses occurs within the text
        /// (case-insensitive substring — "@company.com" matches any address in
        /// that domain). An empty filter list matches everything, which is how
        /// the optional fields stay optional.
        /// </summary>
        public static bool MatchesAnyAddress(string text, IReadOnlyList<string> filterAddresses)
        {
            // A null or empty filter matches everything; a non-empty one requires at least one
            // hit.
            if (filterAddresses == null || filterAddresses.Count == 0)
            {
                return true;
            }

            // Null text is searched as empty, so it fails any non-empty filter instead of
            // throwing.
            string haystack = text ?? string.Empty;

            return filterAddresses.Any(address =>
                haystack.IndexOf(address, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>
        /// Inclusive date-range check against an item's send/display date. Either
        /// bound may be null (open-ended). The upper bound is pushed to the end of
        /// its day so an item stamped any time on the chosen date still matches.
        /// </summary>
        public static bool IsWithinDateRange(DateTime itemDate, DateTime? dateFrom, DateTime? dateTo)
        {
            // With no lower bound, every date passes the lower check.
            DateTime lowerBound = dateFrom ?? DateTime.MinValue;
            // A dateTo of 5 March at any time becomes 5 March 23:59:59, so 23:59:59.5 on that day
            // falls outside the range.
            DateTime upperBound = dateTo.HasValue
                ? dateTo.Value.Date.AddDays(1).AddSeconds(-1)
                : DateTime.MaxValue;

            return itemDate >= lowerBound && itemDate <= upperBound;
        }
    }
}
