using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;

namespace TalleRex.Base.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Case-insensitive equality; two nulls are equal, a null and a string are not.
        /// </summary>
        public static bool EqualsCI(this string s1, string s2)
        {
            return string.Equals(s1, s2, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Case-insensitive substring test; false when either side is null.
        /// </summary>
        public static bool ContainsCI(this string s, string value)
        {
            return s != null && value != null && s.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public static bool ContainsInsensitive(this string s, string value)
        {
            return s.ContainsCI(value);
        }

        public static bool IsNullOrEmpty(this string s)
        {
            return string.IsNullOrEmpty(s);
        }

        public static bool IsNullOrWhiteSpace(this string s)
        {
            return string.IsNullOrWhiteSpace(s);
        }

        /// <summary>
        /// The first <paramref name="maxLength"/> characters; null and shorter strings come back as they are.
        /// </summary>
        public static string Truncate(this string s, int maxLength)
        {
            return s == null || s.Length <= maxLength ? s : s.Substring(0, maxLength);
        }

        public static string FirstCharToUpper(this string s)
        {
            return string.IsNullOrEmpty(s) ? s : char.ToUpper(s[0]) + s.Substring(1);
        }

        /// <summary>
        /// Parses a date in the invariant culture, keeping the offset the text gives (UTC when it gives none).
        /// </summary>
        public static DateTimeOffset ToDateTime(this string s)
        {
            return DateTimeOffset.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
        }

        /// <summary>
        /// Decodes UTF-8 text held as Base64; false (and null text) when it is empty or not Base64.
        /// </summary>
        public static bool TryBase64ToString(this string s, out string text)
        {
            text = null;
            if (string.IsNullOrWhiteSpace(s))
                return false;
            try
            {
                text = Encoding.UTF8.GetString(Convert.FromBase64String(s));
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }

    public static class CollectionExtensions
    {
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> items)
        {
            return items == null || !items.Any();
        }

        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            if (collection is List<T> list)
            {
                list.AddRange(items);
                return;
            }
            foreach (var item in items)
                collection.Add(item);
        }

        // TalleRex.EnterpriseServer.Code's AssetManagerController sets a flag on each row of an EF query this way (the rows are tracked).
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
                action(item);
        }
    }

    public static class EnumExtensions
    {
        /// <summary>
        /// The member's [Description] text, or its name when it has none.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            var name = value.ToString();
            var field = value.GetType().GetField(name);
            var attribute = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return attribute?.Description ?? name;
        }
    }

    public static class DateTimeExtensions
    {
        public static DateTime ResetTimeToStartOfDay(this DateTime date)
        {
            return date.Date;
        }

        /// <summary>
        /// The last tick of the date's day.
        /// </summary>
        public static DateTime ResetTimeToEndOfDay(this DateTime date)
        {
            return date.Date.AddDays(1).AddTicks(-1);
        }

        public static DateTime GetDayStart(this DateTime date)
        {
            return date.ResetTimeToStartOfDay();
        }

        public static DateTime GetDayEnd(this DateTime date)
        {
            return date.ResetTimeToEndOfDay();
        }
    }

    public static class VersionExtensions
    {
        /// <summary>
        /// major.minor.build, leaving out the revision.
        /// </summary>
        public static string ToShortVersion(this Version version)
        {
            return version?.ToString(version.Build < 0 ? 2 : 3);
        }

        /// <summary>A version written as text, major.minor.build (SystemController reads a WebDAV portal's answer so).</summary>
        public static string ToShortVersion(this string version)
        {
            return TalleRex.Base.OS.Server.ToShortVersion(version);
        }
    }
}
