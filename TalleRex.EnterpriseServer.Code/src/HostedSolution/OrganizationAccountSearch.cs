using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TalleRex.Base.MvcWebApi;

namespace TalleRex.EnterpriseServer.Code.HostedSolution
{
    /// <summary>
    /// Validates and normalises the account-search inputs of GetOrganizationAccounts (GET .../accounts/search).
    /// The filter and sort columns are caller input that ends up spliced into the account query, so
    /// they are checked against a fixed allow-list before anything reaches SQL — an unknown or
    /// malformed column (injection attempt included) is rejected with a caller-facing 400.
    /// </summary>
    public static class OrganizationAccountSearch
    {
        /// <summary>Account columns a caller may filter on — each a fragment over the account query's EA.* rows.</summary>
        public static readonly IReadOnlyList<string> Columns = new[]
        {
            "DisplayName", "PrimaryEmailAddress", "UserPrincipalName", "AccountName", "SamAccountName", "SubscriberNumber",
        };

        /// <summary>Friendlier names a caller may use, resolved to the canonical Columns entry.</summary>
        private static readonly Dictionary<string, string> Aliases = new(StringComparer.OrdinalIgnoreCase)
        {
            ["Email"] = "PrimaryEmailAddress",
            ["EmailAddress"] = "PrimaryEmailAddress",
            ["Mail"] = "PrimaryEmailAddress",
            ["PrimarySmtpAddress"] = "PrimaryEmailAddress",
            ["Upn"] = "UserPrincipalName",
            ["Name"] = "DisplayName",
            ["FirstName"] = "DisplayName",
            ["LastName"] = "DisplayName",
            ["FullName"] = "DisplayName",
            ["UserName"] = "AccountName",
            ["Phone"] = "SubscriberNumber",
        };

        /// <summary>Shape of a fragment sort: comma-separated [table.]column entries, each optionally ASC / DESC.</summary>
        private static readonly Regex SortFragment = new(
            @"^[A-Za-z0-9_\[\]]+(\.[A-Za-z0-9_\[\]]+)?(\s+(ASC|DESC))?(\s*,\s*[A-Za-z0-9_\[\]]+(\.[A-Za-z0-9_\[\]]+)?(\s+(ASC|DESC))?)*$",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        /// <summary>
        /// Validates and normalises the filter/sort columns and filter value. The filter column is
        /// resolved against the allow-list (friendlier aliases accepted) and returned as its DB
        /// LIKE fragment; the filter value defaults to a contains match; the sort column is either
        /// portal shorthand resolved to the allow-listed table.column form, or fragment-shaped
        /// (table-qualified, or containing a space), each of its entries resolved through the
        /// allow-list with its direction kept. Anything else is rejected.
        /// </summary>
        /// <exception cref="ArgumentException">An invalid column — translated to a caller-facing 400 by the endpoint, never leaked as 500.</exception>
        public static Search Normalize(string filterColumn, string filterValue, string sortColumn)
        {
            var result = new Search();
            // Throws before anything is built, so an invalid filter column rejects the whole
            // request even if the sort is valid.
            var filter = Column(filterColumn, nameof(filterColumn));
            // The canonical name comes only from the allow-list, so only a known column is ever
            // prefixed with "EA.".
            result.FilterColumn = filter.Length == 0 ? string.Empty : $"EA.{filter}";
            var value = (filterValue ?? string.Empty).Trim();
            // A value the caller already wildcarded with '%' is kept as given; otherwise "smith"
            // becomes "%smith%".
            if (filter.Length > 0 && value.Length > 0 && value.IndexOf('%') < 0)
                value = $"%{value}%"; // contains-match default, keeps the value parameterized
            // Without a filter column the value is dropped, so a stray value cannot enable a
            // filter on its own.
            result.FilterValue = filter.Length == 0 ? string.Empty : value;
            var requested = (sortColumn ?? string.Empty).Trim();
            // A bare word such as "Email" is shorthand and resolves through the allow-list to
            // "EA.PrimaryEmailAddress"; anything with a space or dot must match SortFragment,
            // and each of its entries must name an allow-listed column.
            if (requested.Length > 0 && requested.IndexOf(' ') < 0 && requested.IndexOf('.') < 0)
                requested = "EA." + Column(requested, nameof(sortColumn));
            else if (requested.Length > 0 && !SortFragment.IsMatch(requested))
                throw new ArgumentException($"{nameof(sortColumn)} '{requested}' is not a valid sort expression.").Mark(400);
            else if (requested.Length > 0)
                requested = string.Join(", ", requested.Split(',').Select(SortEntry));
            result.SortColumn = requested;
            return result;
        }

        /// <summary>Resolves one fragment sort entry through the allow-list, keeping its direction.</summary>
        private static string SortEntry(string entry)
        {
            var parts = entry.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            var column = "EA." + Column(parts[0].Replace("[", string.Empty).Replace("]", string.Empty), "sortColumn");
            return parts.Length > 1 ? $"{column} {parts[1].ToUpperInvariant()}" : column;
        }

        /// <summary>
        /// Returns empty for blank input, meaning "not requested", and throws a 400-marked error
        /// for anything outside Columns and Aliases.
        /// </summary>
        private static string Column(string name, string parameter)
        {
            var value = (name ?? string.Empty).Trim();
            if (value.Length == 0)
                return string.Empty;
            // A leading "EA." is accepted and stripped so already-qualified names resolve like
            // bare ones.
            if (value.StartsWith("EA.", StringComparison.OrdinalIgnoreCase))
                value = value.Substring(3);
            // Canonical names are checked before aliases, so an alias can never shadow a real
            // column.
            var canonical = Columns.FirstOrDefault(c => string.Equals(c, value, StringComparison.OrdinalIgnoreCase));
            if (canonical != null)
                return canonical;
            if (Aliases.TryGetValue(value, out var alias))
                return alias;
            throw new ArgumentException(
                $"{parameter} '{value}' is not a searchable column. Use one of: {string.Join(", ", Columns)}.")
                .Mark(400);
        }

        /// <summary>Normalised search request — column/value already validated and LIKE-wrapped as needed.</summary>
        public sealed class Search
        {
            /// <summary>Filter column as a DB fragment (e.g. "EA.PrimaryEmailAddress"); empty when no filter. Ignored while FilterValue is empty.</summary>
            public string FilterColumn { get; set; } = string.Empty;

            /// <summary>Wildcard value for the LIKE filter; empty disables the filter.</summary>
            public string FilterValue { get; set; } = string.Empty;

            /// <summary>Validated SQL fragment; empty means the application's default sort applies.</summary>
            public string SortColumn { get; set; } = string.Empty;
        }
    }
}
