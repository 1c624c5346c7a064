/*
 * Stores an activity log alert's category, levels and statuses as strings and converts them to and
 * from the AlertCategory, AlertEventLevel and AlertStatus enums. Levels and statuses are kept as
 * one string with values joined by ';'. SplitValues breaks such a string apart, JoinLevels and
 * JoinStatuses build it from raw input, and the TryParse and Get methods read it back. Every
 * conversion goes through TryParseMember, which accepts only a single defined enum member, matched
 * without regard to case.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor
{
    public class ActivityLogAlertTemplate
    {
        #region Public static members

        public const string MultiValueSeparator = ";";

        /// <summary>
        /// Returns an empty array for null or empty input; otherwise splits on ';', trims each part
        /// and drops blank ones, so " a ; ;b" gives ["a", "b"].
        /// </summary>
        public static string[] SplitValues(string stored)
        {
            if (string.IsNullOrEmpty(stored))
            {
                return [];
            }

            return stored.Split([MultiValueSeparator], StringSplitOptions.RemoveEmptyEntries)
                .Select(part => part.Trim())
                .Where(part => part.Length > 0)
                .ToArray();
        }

        public static string JoinLevels(string[] rawValues)
        {
            return JoinEnumNames<AlertEventLevel>(rawValues);
        }

        public static string JoinStatuses(string[] rawValues)
        {
            return JoinEnumNames<AlertStatus>(rawValues);
        }

        /// <summary>
        /// Returns the enum's own spelling of a recognized category, and raw itself, untrimmed,
        /// when raw is blank, fails to parse or names an undefined value.
        /// </summary>
        public static string NormalizeCategory(string raw)
        {
            if (string.IsNullOrWhiteSpace(raw))
            {
                return raw;
            }

            if (!Enum.TryParse(raw.Trim(), true, out AlertCategory category))
            {
                return raw;
            }

            // Enum.TryParse also accepts numeric strings, so this rejects numbers that match no
            // member.
            if (!Enum.IsDefined(typeof(AlertCategory), category))
            {
                return raw;
            }

            return category.ToString();
        }

        #endregion

        #region Properties

        public int Id { get; set; }
        public AlertTemplate AlertTemplate { get; set; }
        public string Category { get; set; }
        public string Level { get; set; }
        public string Status { get; set; }
        public string OperationName { get; set; }
        public string Caller { get; set; }
        public SavedSearchObject SavedSearchEntity { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Unlike the other readers here, this throws when Category is null or cannot be parsed.
        /// </summary>
        public AlertCategory GetAlertCategory()
        {
            return (AlertCategory)Enum.Parse(typeof(AlertCategory), Category, true);
        }

        /// <summary>
        /// Unrecognized parts are dropped; an empty result means either nothing usable is stored or
        /// All was stored.
        /// </summary>
        public AlertEventLevel[] GetAlertEventLevels()
        {
            TryParseEnumValues(Level, AlertEventLevel.All, out var parsed, out _);
            return parsed;
        }

        public AlertStatus[] GetAlertStatuses()
        {
            TryParseEnumValues(Status, AlertStatus.All, out var parsed, out _);
            return parsed;
        }

        /// <summary>
        /// Returns false when any part is unrecognized, while levels still holds the recognized
        /// ones.
        /// </summary>
        public static bool TryParseLevels(string stored, out AlertEventLevel[] levels, out string[] unrecognized)
        {
            return TryParseEnumValues(stored, AlertEventLevel.All, out levels, out unrecognized);
        }

        public static bool TryParseStatuses(string stored, out AlertStatus[] statuses, out string[] unrecognized)
        {
            return TryParseEnumValues(stored, AlertStatus.All, out statuses, out unrecognized);
        }

        /// <summary>
        /// Returns null for null, empty or all-blank input. Recognized values are kept once and
        /// sorted by enum value; unknown ones are kept once ignoring case, sorted ignoring case and
        /// placed after them. An All member is kept like any other value. For example [" b ", "A",
        /// "a"], none of them a member, yields "A;b".
        /// </summary>
        private static string JoinEnumNames<T>(string[] rawValues)
            where T : struct, Enum
        {
            if (rawValues == null || rawValues.Length == 0)
            {
                return null;
            }

            var recognized = new List<T>();
            var unknown = new List<string>();

            foreach (var raw in rawValues)
            {
                if (string.IsNullOrWhiteSpace(raw))
                {
                    continue;
                }

                var trimmed = raw.Trim();
                if (TryParseMember<T>(trimmed, out var value))
                {
                    if (!recognized.Contains(value))
                    {
                        recognized.Add(value);
                    }
                }
                else if (!unknown.Contains(trimmed, StringComparer.OrdinalIgnoreCase))
                {
                    unknown.Add(trimmed);
                }
            }

            if (recognized.Count == 0 && unknown.Count == 0)
            {
                return null;
            }

            recognized.Sort();
            unknown.Sort(StringComparer.OrdinalIgnoreCase);

            var orderedRecognized = recognized.Select(value => value.ToString()).ToArray();
            return string.Join(MultiValueSeparator, orderedRecognized.Concat(unknown));
        }

        #endregion

        #region Private static members

        private static bool TryParseMember<T>(string raw, out T value)
            where T : struct, Enum
        {
            value = default;

            // Enum.TryParse would read a comma-separated list as a combination of flags, so commas
            // are refused up front; IsDefined then rejects undefined numbers and combinations.
            if (string.IsNullOrEmpty(raw) || raw.IndexOf(',') >= 0)
            {
                return false;
            }

            return Enum.TryParse(raw, true, out value)
                && Enum.IsDefined(typeof(T), value);
        }

        /// <summary>
        /// Recognized values are kept once, but an unknown part is recorded every time it appears.
        /// For example "All;X" with X no member gives values [], unrecognized ["X"] and a false
        /// result.
        /// </summary>
        private static bool TryParseEnumValues<T>(string stored, T allValue, out T[] values, out string[] unrecognized)
            where T : struct, Enum
        {
            var recognized = new List<T>();
            var unknown = new List<string>();
            var includesAll = false;

            foreach (var part in SplitValues(stored))
            {
                if (!TryParseMember<T>(part, out var value))
                {
                    unknown.Add(part);
                    continue;
                }

                if (value.Equals(allValue))
                {
                    includesAll = true;
                }
                else if (!recognized.Contains(value))
                {
                    recognized.Add(value);
                }
            }

            recognized.Sort();
            // An empty array stands for all values, so specific values given alongside All are
            // discarded.
            values = includesAll ? [] : recognized.ToArray();
            unrecognized = unknown.ToArray();
            return unknown.Count == 0;
        }

        #endregion
    }
}
