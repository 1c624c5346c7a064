/*
 * Decides whether a Windows build is still within feature-version servicing, using catalog entries
 * whose families are keyed by the build's major number and carry optional end-of-servicing dates
 * per edition class. A caption is sorted into Consumer, Enterprise or Ltsc by substring, and the
 * build string is parsed with Version so that its Major selects the family. The edition class
 * picks which end date applies, falling back to the other two dates when that one is missing.
 * Helpers also find the catalog entry for a caption and the edition text that follows the OS name.
 * All dates are compared by calendar day only.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Services
{
    /// <summary>
    /// Feature-version servicing for a Windows build Major (e.g. Windows 11 25H2), with end-of-servicing
    /// dates per edition class, taken from the OS Servicing Catalog.
    /// </summary>
    public sealed class OsFamilyServicing
    {
        public int Major { get; init; }

        public string DisplayVersion { get; init; }

        public DateTime? EndOfServicingConsumer { get; init; }

        public DateTime? EndOfServicingEnterprise { get; init; }

        public DateTime? EndOfServicingLtsc { get; init; }
    }

    public sealed class OsCatalogEntry
    {
        public string Name { get; init; } = string.Empty;

        public List<OsFamilyServicing> Families { get; init; } = new();
    }

    public static class OsServicingPolicy
    {
        /// <summary>
        /// LTSC/LTSB is tested before Enterprise so that an "Enterprise LTSC" caption is classed as
        /// Ltsc; a null caption or one with no match is Consumer.
        /// </summary>
        public static OsEditionClass ClassifyEdition(string osCaption)
        {
            var value = (osCaption ?? string.Empty).ToLowerInvariant();

            if (value.Contains("ltsc") || value.Contains("ltsb"))
                return OsEditionClass.Ltsc;

            if (value.Contains("enterprise") || value.Contains("education"))
                return OsEditionClass.Enterprise;

            return OsEditionClass.Consumer;
        }

        /// <summary>
        /// True if the OS build's feature version is still serviced, or, when its family has no
        /// end-of-servicing date in the catalog, if it is newer than every family whose servicing has ended.
        /// </summary>
        public static bool MeetsServicing(string osCaption, string buildNumber, IEnumerable<OsFamilyServicing> families, DateTime todayUtc)
        {
            if (!Version.TryParse(buildNumber, out var build))
                return false;

            // A null or empty family list means the build cannot be shown to be serviced, so the
            // result is false.
            var all = (families ?? Enumerable.Empty<OsFamilyServicing>()).ToList();
            if (all.Count == 0)
                return false;

            // If several families share a Major, the first one listed wins here and in FindFamily.
            var family = all.FirstOrDefault(f => f.Major == build.Major);
            var end = family != null ? EndOfServicingFor(family, ClassifyEdition(osCaption)) : null;

            // No matching family, or a family with no dates at all: a build counts as serviced
            // only if it is newer than the latest ended family. With 22000 and 22621 ended and the
            // build 27000 not listed, 27000 > 22621 gives true. If nothing has ended yet, any
            // Major at or above the catalog's smallest passes.
            if (!end.HasValue)
            {
                var edition = ClassifyEdition(osCaption);
                var ended = all
                    .Where(f => EndOfServicingFor(f, edition) is { } e && todayUtc.Date > e.Date)
                    .Select(f => f.Major).ToList();

                return ended.Count > 0
                    ? build.Major > ended.Max()
                    : build.Major >= all.Min(f => f.Major);
            }

            // The end date is inclusive, so the build is still serviced for the whole of its last
            // day.
            return todayUtc.Date <= end.Value.Date;
        }

        public static bool IsFamilyServicedOn(OsFamilyServicing family, OsEditionClass edition, DateTime todayUtc)
        {
            // Unlike MeetsServicing, there is no fallback here: a null family or a family without
            // any date gives false.
            var end = family != null ? EndOfServicingFor(family, edition) : null;

            return end.HasValue && todayUtc.Date <= end.Value.Date;
        }

        /// <summary>
        /// Matches an OsCaption to a catalog entry by OS name (e.g. "Microsoft Windows 11 Pro"
        /// matches "Windows 11"). Longest name wins on overlap.
        /// </summary>
        public static OsCatalogEntry FindOperatingSystem(IEnumerable<OsCatalogEntry> catalog, string osCaption)
        {
            // Matching is a case-insensitive substring test; entries with empty names are skipped,
            // and the longest name wins so that a more specific entry beats a shorter name it
            // contains.
            if (string.IsNullOrEmpty(osCaption))
                return null;

            var lower = osCaption.ToLowerInvariant();
            return catalog
                .Where(os => !string.IsNullOrEmpty(os.Name) && lower.Contains(os.Name.ToLowerInvariant()))
                .OrderByDescending(os => os.Name.Length)
                .FirstOrDefault();
        }

        public static OsFamilyServicing FindFamily(string buildNumber, IEnumerable<OsFamilyServicing> families)
        {
            // An unparseable build string gives null rather than throwing.
            if (!Version.TryParse(buildNumber, out var build))
                return null;

            return (families ?? Enumerable.Empty<OsFamilyServicing>()).FirstOrDefault(f => f.Major == build.Major);
        }

        public static DateTime? GetEndOfServicing(string osCaption, string buildNumber, IEnumerable<OsFamilyServicing> families)
        {
            var family = FindFamily(buildNumber, families);

            // Null when no family matches or the family has no date for any class.
            return family != null ? EndOfServicingFor(family, ClassifyEdition(osCaption)) : null;
        }

        public static string GetEdition(string osCaption, string osName)
        {
            if (string.IsNullOrEmpty(osCaption) || string.IsNullOrEmpty(osName))
                return null;

            // For caption "Microsoft Windows 11 Pro" and osName "Windows 11", the index is 10, the
            // text after position 20 is " Pro", and the result is "Pro"; nothing after the name
            // gives null.
            var index = osCaption.IndexOf(osName, StringComparison.OrdinalIgnoreCase);
            if (index < 0)
                return null;

            var suffix = osCaption.Substring(index + osName.Length).Trim();

            return suffix.Length > 0 ? suffix : null;
        }

        /// <summary>
        /// Each class tries its own date first, then the others; Enterprise and Ltsc try each other
        /// before Consumer. The result is null only when all three dates are null.
        /// </summary>
        private static DateTime? EndOfServicingFor(OsFamilyServicing family, OsEditionClass edition)
        {
            return edition switch
            {
                OsEditionClass.Enterprise => family.EndOfServicingEnterprise ?? family.EndOfServicingLtsc ?? family.EndOfServicingConsumer,
                OsEditionClass.Ltsc => family.EndOfServicingLtsc ?? family.EndOfServicingEnterprise ?? family.EndOfServicingConsumer,
                _ => family.EndOfServicingConsumer ?? family.EndOfServicingEnterprise ?? family.EndOfServicingLtsc
            };
        }
    }
}
