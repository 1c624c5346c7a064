/*
 * Turns a device's OS caption, build number and last update time into dashboard statuses. The
 * feature status finds the catalog entry for the caption, checks servicing through
 * OsServicingPolicy, and reports Exposed when the end date falls within
 * FeatureExposedWindowMonths. The quality status maps days since the last update onto two
 * thresholds, which ValidateQualityThresholds checks are ordered. The overall status takes the
 * worse of the two. The class also expands friendly version labels and edition names into LIKE
 * patterns for filtering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Services;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    public static class WindowsUpdateDashboardRules
    {
        /// <summary>
        /// Number of months before the end of servicing during which a build that is still serviced
        /// is reported as Exposed instead of Compliant.
        /// </summary>
        public const int FeatureExposedWindowMonths = 3;

        /// <summary>
        /// Feature-update status from the OS build, via the OS Servicing Catalog (Rule 3.2.1).
        /// </summary>
        public static WindowsUpdateDashboardStatus GetFeatureStatus(
            string osCaption,
            string buildNumber,
            IEnumerable<OsCatalogEntry> catalog,
            DateTime todayUtc)
        {
            // Checked up front so that missing input gives Unknown; MeetsServicing would return
            // false for it and the build would be reported NotCompliant.
            if (string.IsNullOrEmpty(osCaption) || !Version.TryParse(buildNumber, out _))
                return WindowsUpdateDashboardStatus.Unknown;

            var os = OsServicingPolicy.FindOperatingSystem(catalog, osCaption);
            if (os == null || os.Families.Count == 0)
                return WindowsUpdateDashboardStatus.Unknown;

            // A build can pass through the fallback path with no end date; GetEndOfServicing then
            // returns null, and the build is Compliant.
            if (!OsServicingPolicy.MeetsServicing(osCaption, buildNumber, os.Families, todayUtc))
                return WindowsUpdateDashboardStatus.NotCompliant;

            var endOfServicing = OsServicingPolicy.GetEndOfServicing(osCaption, buildNumber, os.Families);
            // Inclusive window: an end date exactly three months after today gives Exposed, and
            // one day later gives Compliant.
            if (endOfServicing.HasValue && endOfServicing.Value.Date <= todayUtc.Date.AddMonths(FeatureExposedWindowMonths))
                return WindowsUpdateDashboardStatus.Exposed;

            return WindowsUpdateDashboardStatus.Compliant;
        }

        public static int? GetDaysSinceLastUpdate(DateTime? dateOfLastWindowsUpdate, DateTime nowUtc)
        {
            if (!dateOfLastWindowsUpdate.HasValue)
                return null;

            // The stored time is converted to UTC first (Unspecified kind is treated as local),
            // and the cast truncates, so 2.9 days becomes 2.
            return (int)(nowUtc - dateOfLastWindowsUpdate.Value.ToUniversalTime()).TotalDays;
        }

        /// <summary>
        /// Quality-update status from days since last update (Rule 5): Current up to
        /// currentMaxDays, Exposed above currentMaxDays up to exposedMaxDays, Not Compliant above
        /// exposedMaxDays.
        /// </summary>
        public static WindowsUpdateDashboardStatus GetQualityStatus(int? daysSinceLastUpdate, int currentMaxDays, int exposedMaxDays)
        {
            if (!daysSinceLastUpdate.HasValue)
                return WindowsUpdateDashboardStatus.Unknown;

            // With thresholds 30 and 60: 30 days is Compliant, 31 to 60 days is Exposed, and 61
            // days is NotCompliant.
            if (daysSinceLastUpdate <= currentMaxDays)
                return WindowsUpdateDashboardStatus.Compliant;

            if (daysSinceLastUpdate <= exposedMaxDays)
                return WindowsUpdateDashboardStatus.Exposed;

            return WindowsUpdateDashboardStatus.NotCompliant;
        }

        /// <summary>
        /// Overall status (Rule 6.2): Not Compliant if either dimension is Not Compliant, else Exposed
        /// if either is Exposed, else Compliant if both are Compliant, else Unknown.
        /// </summary>
        public static WindowsUpdateDashboardStatus GetOverallStatus(
            WindowsUpdateDashboardStatus feature,
            WindowsUpdateDashboardStatus quality)
        {
            if (feature == WindowsUpdateDashboardStatus.NotCompliant || quality == WindowsUpdateDashboardStatus.NotCompliant)
                return WindowsUpdateDashboardStatus.NotCompliant;

            if (feature == WindowsUpdateDashboardStatus.Exposed || quality == WindowsUpdateDashboardStatus.Exposed)
                return WindowsUpdateDashboardStatus.Exposed;

            // A single Unknown paired with Compliant gives Unknown; any NotCompliant or Exposed
            // has already won above.
            if (feature == WindowsUpdateDashboardStatus.Compliant && quality == WindowsUpdateDashboardStatus.Compliant)
                return WindowsUpdateDashboardStatus.Compliant;

            return WindowsUpdateDashboardStatus.Unknown;
        }

        public static string GetFeatureVersionLabel(string osName, OsFamilyServicing family)
        {
            // With no DisplayVersion the label is "Windows 11 (26100)"; with "24H2" it is "Windows
            // 11 24H2", and the version is not appended a second time if the name already ends
            // with it.
            if (string.IsNullOrEmpty(family.DisplayVersion))
                return $"{osName} ({family.Major})";

            return osName.EndsWith(family.DisplayVersion, StringComparison.OrdinalIgnoreCase)
                ? osName
                : osName + " " + family.DisplayVersion;
        }

        /// <summary>
        /// Expands friendly Windows version labels into OperatingSystem LIKE patterns of the form
        /// "%{Name}%|{Major}.%", with the OS name escaped for LIKE. Duplicate patterns are returned once.
        /// </summary>
        public static string[] GetFeatureVersionPatterns(IEnumerable<string> labels, IEnumerable<OsCatalogEntry> catalog)
        {
            // One label/pattern pair is built for each family of each entry; families that share a
            // label give that label several patterns. Each pattern matches text that contains the
            // escaped name and later a pipe followed by the major number and a dot.
            var all = catalog.SelectMany(os => os.Families.Select(f => new
            {
                Label = GetFeatureVersionLabel(os.Name, f),
                Pattern = $"%{EscapeLike(os.Name)}%|{f.Major}.%"
            })).ToList();

            var patterns = new HashSet<string>();
            foreach (var label in labels)
            {
                var lp = all.Where(v => string.Equals(v.Label, label, StringComparison.OrdinalIgnoreCase))
                    .Select(v => v.Pattern).ToList();
                // An unknown label throws instead of silently narrowing the filter, and labels
                // after it are not processed; an empty label list gives an empty array.
                if (lp.Count == 0)
                    throw new ArgumentException("Windows version '" + label + "' is not in the OS servicing catalog.", nameof(labels));

                // The set removes exact duplicate patterns only, because its comparer is
                // case-sensitive.
                patterns.UnionWith(lp);
            }
            return patterns.ToArray();
        }

        public static string[] GetEditionPatterns(IEnumerable<string> editions, IEnumerable<OsCatalogEntry> catalog)
        {
            var osNames = catalog.Select(os => os.Name).Where(n => !string.IsNullOrEmpty(n)).ToList();

            // Each non-blank edition is paired with each OS name, as in "%Windows 11 Pro". Without
            // a trailing %, the value must end with the name, a space and the edition. Duplicates
            // are dropped case-insensitively.
            return editions
                .Where(e => !string.IsNullOrWhiteSpace(e))
                .SelectMany(e => osNames.Select(n => "%" + EscapeLike(n) + " " + EscapeLike(e.Trim())))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToArray();
        }

        /// <summary>
        /// "[" is escaped first so that the brackets added for % and _ are not escaped again, e.g.
        /// "a_b%" becomes "a[_]b[%]".
        /// </summary>
        private static string EscapeLike(string value) =>
            value.Replace("[", "[[]").Replace("%", "[%]").Replace("_", "[_]");

        public static void ValidateQualityThresholds(int currentMaxDays, int exposedMaxDays)
        {
            // Zero days is allowed, and Exposed must be strictly greater, so the Exposed band in
            // GetQualityStatus is at least one day wide.
            if (currentMaxDays < 0)
                throw new ArgumentException($"The Current threshold must be 0 days or more, got {currentMaxDays}.", nameof(currentMaxDays));

            if (exposedMaxDays <= currentMaxDays)
                throw new ArgumentException($"The Exposed threshold ({exposedMaxDays} days) must be greater than the Current threshold ({currentMaxDays} days).", nameof(exposedMaxDays));
        }
    }
}
