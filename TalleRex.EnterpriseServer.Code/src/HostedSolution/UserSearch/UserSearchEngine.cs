using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.UserSearch
{
    /// <summary>
    /// Builds server-side user reports: filter the materialized population, sort, and page it.
    /// </summary>
    public static class UserSearchEngine
    {
        public const int DefaultPageSize = 200;
        public const int MaxPageSize = 1000;
        public const int FirstDirectoryBatch = 10;   // first chunk: measure the real speed before scaling up

        /// <summary>
        /// Whether a criterion set requires the directory properties (otherwise the report runs on
        /// DB data alone).
        ///
        /// <para>DisplayNameLike does NOT count. What does count is: the exact department/jobTitle filters
        /// and the direct directory properties (disabled/sign-ins/password).</para>
        /// </summary>
        public static bool CriteriaNeedDirectory(UserAdvancedCriteria c)
        {
            if (c == null)
            {
                return false;
            }
            // Only a non-empty array counts. A present but empty Departments or JobTitles array
            // does not require the directory.
            return (c.Departments?.Length ?? 0) > 0
                || (c.JobTitles?.Length ?? 0) > 0
                || c.Disabled.HasValue
                || c.PasswordExpiresBefore.HasValue
                || c.LastSignInBefore.HasValue
                || c.LastSignInAfter.HasValue;
        }

        /// <summary>
        /// Applies the criteria. A criterion that needs the directory rejects rows that have no
        /// directory data (or lack the compared property).
        /// </summary>
        public static IEnumerable<UserSearchRow> Filter(IEnumerable<UserSearchRow> rows, UserAdvancedCriteria c)
        {
            if (c == null)
            {
                return rows;
            }
            if ((c.Departments?.Length ?? 0) > 0)
            {
                // A row without directory data is excluded whenever a department is requested.
                // Matching any one of the listed values is enough.
                rows = rows.Where(r => r.Directory != null &&
                    c.Departments.Any(d => string.Equals(d, r.Directory.Department, StringComparison.OrdinalIgnoreCase)));
            }
            if ((c.JobTitles?.Length ?? 0) > 0)
            {
                rows = rows.Where(r => r.Directory != null &&
                    c.JobTitles.Any(j => string.Equals(j, r.Directory.JobTitle, StringComparison.OrdinalIgnoreCase)));
            }
            if (!string.IsNullOrEmpty(c.DisplayNameLike))
            {
                rows = rows.Where(r => r.User.DisplayName != null &&
                    r.User.DisplayName.IndexOf(c.DisplayNameLike, StringComparison.OrdinalIgnoreCase) >= 0);
            }
            // string comparison on the enum text: no knowledge of the (interface) enum type required here
            if (!string.IsNullOrEmpty(c.AccountType))
            {
                rows = rows.Where(r => string.Equals(r.User.AccountType.ToString(), c.AccountType, StringComparison.OrdinalIgnoreCase));
            }
            if (c.Disabled.HasValue)
            {
                rows = rows.Where(r => r.Directory != null && r.Directory.Disabled == c.Disabled.Value);
            }
            if (c.IsVip.HasValue)
            {
                rows = rows.Where(r => r.User.IsVIP == c.IsVip.Value);
            }
            if (c.IsO365.HasValue)
            {
                rows = rows.Where(r => r.User.IsO365Account == c.IsO365.Value);
            }
            if (c.MfaExcluded.HasValue)
            {
                rows = rows.Where(r => r.User.ExcludeFromMFACompliance == c.MfaExcluded.Value);
            }
            if (c.PasswordExpiresBefore.HasValue)
            {
                rows = rows.Where(r => r.Directory?.PasswordExpirationDateTime != null &&
                    r.Directory.PasswordExpirationDateTime < c.PasswordExpiresBefore.Value);
            }
            if (c.LastSignInBefore.HasValue)
            {
                rows = rows.Where(r => r.Directory?.LastSignInDateTime != null &&
                    r.Directory.LastSignInDateTime < c.LastSignInBefore.Value);
            }
            if (c.LastSignInAfter.HasValue)
            {
                rows = rows.Where(r => r.Directory?.LastSignInDateTime != null &&
                    r.Directory.LastSignInDateTime >= c.LastSignInAfter.Value);
            }

            // License SKUs: a row matches when ANY of its assigned SKUs is in the requested set. The
            // requested ids are normalized and compared case-insensitively. Rows without a license set
            // never match here.
            if ((c.LicenseSkuIds?.Length ?? 0) > 0)
            {
                HashSet<string> skus = new HashSet<string>(
                    c.LicenseSkuIds.Select(NormalizeSkuId),
                    StringComparer.OrdinalIgnoreCase);
                // Overlaps uses the comparer of r.LicenseSkuIds, not of skus. Case-insensitive
                // matching therefore also depends on how the row's set was built.
                rows = rows.Where(r => r.LicenseSkuIds != null && r.LicenseSkuIds.Overlaps(skus));
            }

            return rows;
        }

        /// <summary>
        /// Normalizes a SKU id for case-insensitive matching: if it is a valid GUID, render it as the
        /// canonical lowercase hyphenated form; otherwise lowercase it verbatim (defensive fallback for
        /// custom SKU ids that are not GUIDs).
        /// </summary>
        public static string NormalizeSkuId(string skuId)
        {
            if (!Guid.TryParse(skuId, out Guid g))
            {
                // Null becomes the empty string, so a null requested id can only match an empty
                // assigned id.
                return (skuId ?? string.Empty).Trim().ToLowerInvariant();
            }

            // "D" gives lowercase hyphenated form, so brace or uppercase GUID spellings map to the
            // same id.
            return g.ToString("D");
        }

        /// <summary>
        /// Sort field: without prefix, '-' descending. The user-field catalog decides the valid fields.
        /// </summary>
        public static string SortField(string sort)
        {
            // Both leading '-' and '+' are stripped. "+Name" and "Name" pick the same field, but
            // the cursor keeps the raw sort text, so their cursors are not interchangeable.
            string field = (sort ?? string.Empty).Trim().TrimStart('-', '+');
            return field.Length == 0 ? "AccountId" : field;   // the historical default: report by account id
        }

        private static bool SortDescending(string sort)
        {
            return (sort ?? string.Empty).Trim().StartsWith("-", StringComparison.Ordinal);
        }

        /// <summary>
        /// Text sort key for a user field value: dates sort by their UTC ticks, numbers must NOT sort as text
        /// ("9" &gt; "40") -> a biased, fixed-width INTEGER rendering.
        /// </summary>
        private static string SortKey(UserFieldDefinition field, UserSearchRow row)
        {
            object value = field.Read(row);
            switch (value)
            {
                case null:
                    return null;
                case DateTimeOffset dto:
                    // Ticks are non-negative and fit in 20 digits, so zero padding makes ordinal
                    // text order equal chronological order.
                    return dto.UtcTicks.ToString("D20", CultureInfo.InvariantCulture);
                case DateTime dt:
                    return dt.ToUniversalTime().Ticks.ToString("D20", CultureInfo.InvariantCulture);
                case int i:
                    // Shifts the signed range onto 0..2^32-1 so ordinal text order matches numeric
                    // order: int.MinValue becomes 0, -1 becomes 2147483647, 0 becomes 2147483648.
                    // Negative numbers therefore sort before positive ones.
                    return ((long)i + (long)int.MaxValue + 1).ToString("D20", CultureInfo.InvariantCulture);
                default:
                    // Upper-casing the text gives a case-insensitive order under the ordinal
                    // comparer. Any other type falls back to its invariant text, which sorts as
                    // text.
                    return Convert.ToString(value, CultureInfo.InvariantCulture)?.ToUpperInvariant();
            }
        }

        /// <summary>
        /// Sort + keyset pagination. The cursor is opaque (base64 of version, sort, lastKey, lastAccountId): the UI
        /// hands it back unchanged. Sorting is deterministic thanks to AccountId tie-break.
        /// </summary>
        public static UserSearchRow[] Page(IEnumerable<UserSearchRow> rows, string sort, string cursor,
            int pageSize, out string nextCursor, out string error)
        {
            error = null;
            nextCursor = null;
            string field = SortField(sort);
            if (!UserFieldCatalog.TryGet(field, out UserFieldDefinition fieldDef) || !fieldDef.Sortable)
            {
                // The error lists only catalog fields marked sortable, and the method returns an
                // empty page.
                error = "Cannot sort by '" + field + "'. Sortable fields: " +
                    string.Join(", ", UserFieldCatalog.Fields.Where(f => f.Sortable).Select(f => f.Name)) + ".";
                return Array.Empty<UserSearchRow>();
            }
            // Zero or negative means the default of 200. Anything above 1000 is capped, so a
            // request of 5000 returns 1000 rows.
            int size = pageSize <= 0 ? DefaultPageSize : Math.Min(pageSize, MaxPageSize);
            bool descending = SortDescending(sort);
            KeyComparer comparer = new KeyComparer(descending);

            // key = (sorted field as text, AccountId): computed ONCE per row rather than at every comparison
            var ordered = rows
                .Select(r => (Row: r, Key: (Text: SortKey(fieldDef, r), AccountId: r.User.AccountId)))
                .OrderBy(x => x.Key, comparer)
                .ToList();

            IEnumerable<(UserSearchRow Row, (string Text, int AccountId) Key)> pageSource = ordered;
            if (!string.IsNullOrEmpty(cursor))
            {
                // A cursor made for a different sort string is rejected, because its lastKey would
                // be compared against keys of another field or direction.
                if (!TryDecodeCursor(cursor, out string cursorSort, out string lastKey, out int lastAccountId) ||
                    !string.Equals(cursorSort, (sort ?? string.Empty).Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    error = "The cursor is not valid for this query; start again without a cursor.";
                    return Array.Empty<UserSearchRow>();
                }
                // Resumes strictly after the last row returned, using the same comparer as the
                // sort. Rows inserted or removed between requests shift no page boundary, because
                // the key, not an offset, marks the position.
                pageSource = ordered.Where(x => comparer.Compare(x.Key, (lastKey, lastAccountId)) > 0);
            }

            // One extra row is fetched only to learn whether another page exists. A cursor is
            // issued only then, so the final page returns nextCursor null.
            var page = pageSource.Take(size + 1).ToList();
            if (page.Count > size)
            {
                page.RemoveAt(size);
                var last = page[page.Count - 1];
                nextCursor = EncodeCursor((sort ?? string.Empty).Trim(), last.Key.Text, last.Key.AccountId);
            }

            return page.Select(x => x.Row).ToArray();
        }

        public static string EncodeCursor(string sort, string lastKey, int lastAccountId)
        {
            // "v1" + "\n" + sort + "\n" + lastKey + "\n" + AccountId, base64 (opaque to the UI)
            const string separator = "\n";
            // A null key is encoded as a lone NUL so it can be told apart from an empty key. A key
            // that itself contains a newline would split into more than four parts, and decoding
            // would then reject it.
            string raw = string.Join(separator, "v1", sort ?? string.Empty,
                lastKey == null ? "\0" : lastKey, lastAccountId.ToString(CultureInfo.InvariantCulture));
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(raw));
        }

        public static bool TryDecodeCursor(string cursor, out string sort, out string lastKey, out int lastAccountId)
        {
            sort = null;
            lastKey = null;
            lastAccountId = 0;
            try
            {
                string[] parts = Encoding.UTF8.GetString(Convert.FromBase64String(cursor)).Split('\n');
                // The structure must match exactly: four parts, the v1 tag and an integer
                // AccountId. Anything else returns false rather than throwing.
                if (parts.Length != 4 || parts[0] != "v1" ||
                    !int.TryParse(parts[3], NumberStyles.Integer, CultureInfo.InvariantCulture, out lastAccountId))
                {
                    return false;
                }
                sort = parts[1];
                lastKey = parts[2] == "\0" ? null : parts[2];
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>Projects a row into the returned value dictionary (requested fields only).</summary>
        public static UserSearchRowValues Project(UserSearchRow row, IEnumerable<UserFieldDefinition> fields)
        {
            UserSearchRowValues values = new UserSearchRowValues();
            foreach (UserFieldDefinition field in fields)
            {
                values[field.Name] = field.Read(row);
            }
            return values;
        }

        /// <summary>
        /// How many users to accept in the next directory batch given the time remaining and the
        /// OBSERVED speed of the previous batch. A first batch of 10 always passes (speed is unknown  -  that
        /// is the cheap measuring probe), afterwards the rounded-down ratio remaining/speed capped at maxBatch.
        /// </summary>
        public static int NextDirectoryBatchSize(long remainingMs, double msPerUser, int maxBatch)
        {
            if (remainingMs <= 0)
            {
                // No time left means no batch, even before the first probe.
                return 0;
            }
            if (msPerUser <= 0.0)
            {
                // A non-positive speed means no measurement yet, so a small probe batch is used.
                // It is still capped by maxBatch.
                return Math.Min(FirstDirectoryBatch, maxBatch);
            }
            // Example: 30000 ms left at 12.5 ms per user gives 2400, capped at maxBatch. A result
            // of 0 means too little time remains for even one user.
            return (int)Math.Min(maxBatch, Math.Floor(remainingMs / msPerUser));
        }

        public static OrganizationUserFacetBucket[] Buckets(IEnumerable<string> values)
        {
            // case-insensitive merge ("SALES" and "Sales" are the same value), an empty value is shown as
            // "(none)", ordered by descending count, then by value (OrdinalIgnoreCase):
            return values
                .Select(v => string.IsNullOrEmpty(v) ? "(none)" : v)
                .GroupBy(v => v, StringComparer.OrdinalIgnoreCase)
                .Select(g => new OrganizationUserFacetBucket { Value = g.Key, Count = g.Count() })
                .OrderByDescending(b => b.Count)
                .ThenBy(b => b.Value, StringComparer.OrdinalIgnoreCase)
                .ToArray();
        }

        /// <summary>Sort comparer on the (key, AccountId) pair: null keys (those not loaded) after, AccountId tie-break.</summary>
        private sealed class KeyComparer : IComparer<(string Key, int AccountId)>
        {
            private readonly bool _descending;
            public KeyComparer(bool descending)
            {
                _descending = descending;
            }

            public int Compare((string Key, int AccountId) x, (string Key, int AccountId) y)
            {
                int c;
                if (x.Key == null || y.Key == null)
                {
                    // keys not loaded sort after the loaded ones whatever the direction
                    c = (x.Key == null) == (y.Key == null) ? 0 : (x.Key == null ? 1 : -1);
                    return c != 0 ? c : x.AccountId.CompareTo(y.AccountId);
                }
                // ordinal, NOT culture aware: the keys are already fixed-width ordered text (zero-padded
                // numbers and ticks, upper-cased text) and a culture-aware comparison would interpret punctuation:
                c = string.CompareOrdinal(x.Key, y.Key);
                if (_descending)
                {
                    c = -c;
                }
                // AccountId stays ascending even in descending sorts. Equal keys still keep a
                // total order, so keyset paging never skips or repeats rows.
                return c != 0 ? c : x.AccountId.CompareTo(y.AccountId);
            }
        }
    }
}
