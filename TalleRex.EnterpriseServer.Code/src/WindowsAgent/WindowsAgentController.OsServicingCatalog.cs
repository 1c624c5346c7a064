/*
 * Builds a servicing catalog of operating systems and their feature-version families with
 * end-of-servicing dates, and lets callers add, update or delete one family. The read path loads
 * the catalog and per-caption device counts, matches each device caption to a catalog name by
 * case-insensitive substring, and reports the captions that match none. Each write opens its own
 * context, saves, then calls RefreshOsServicingStatusForAllDevices on the service and returns that
 * result, so device statuses are recomputed after every catalog change.
 */
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Services;
using TalleRex.Base.Defer;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    public partial class WindowsAgentController : IWindowsAgentController
    {
        /// <summary>
        /// Returns every catalog OS, sorted by name, with its families newest major first, plus
        /// device captions that no catalog name matches, busiest first.
        /// </summary>
        public OsServicingCatalog GetOsServicingCatalog()
        {
            using (var context = _dbContextFactory.Create())
            {
                // ToList runs the query here so all later shaping and matching happens in memory
                // on this snapshot.
                var families = context.OperationSystems
                .Select(os => new
                {
                    Name = os.Name,
                    Families = os.Families
                        .Select(f => new
                        {
                            f.Major,
                            f.DisplayVersion,
                            f.EndOfServicingConsumer,
                            f.EndOfServicingEnterprise,
                            f.EndOfServicingLtsc
                        })
                        .ToList()
                })
                .ToList();

                // Null or empty names are dropped because IndexOf with an empty string returns 0,
                // which would match every caption.
                var names = families
                    .Select(os => os.Name)
                    .Where(n => !string.IsNullOrEmpty(n))
                    .ToList();


                // Counts devices per distinct caption and build pair; null and empty captions are
                // filtered out, so the IndexOf call below never runs on a null caption.
                var captionBuilds = context.DeviceInfo
                    .Where(d => d.OsCaption != null && d.OsCaption != "")
                    .GroupBy(d => new { d.OsCaption, d.OsBuildNumber })
                    .Select(g => new
                    {
                        g.Key.OsCaption,
                        g.Key.OsBuildNumber,
                        Count = g.Count()
                    })
                    .ToList();

                // Resolve each (caption, build) to its catalog family, in the controller.
                var matched = captionBuilds
                    .Select(m =>
                    {
                        // If several catalog names occur in one caption, the first in the list
                        // wins.
                        var osName = names.FirstOrDefault(
                            n => m.OsCaption.IndexOf(n, StringComparison.OrdinalIgnoreCase) >= 0);
                        int build;
                        // Takes the text before the first dot, so "26200.1234" gives 26200, while
                        // a null build becomes "" and fails to parse, giving null.
                        var major = int.TryParse((m.OsBuildNumber ?? string.Empty).Split('.')[0], out build)
                            ? build
                            : (int?)null;
                        return new
                        {
                            m.OsCaption,
                            m.Count,
                            OsName = osName,
                            Major = major
                        };
                    }).ToList();

                var operatingSystems = families
                    .OrderBy(os => os.Name)
                    .Select(os => new OsServicingCatalogEntry
                    {
                        Name = os.Name,
                        Families = os.Families
                            .OrderByDescending(f => f.Major)
                            .Select(f => new OsServicingFamilyInfo
                            {
                                Major = f.Major,
                                DisplayVersion = f.DisplayVersion,
                                EndOfServicingConsumer = f.EndOfServicingConsumer,
                                EndOfServicingEnterprise = f.EndOfServicingEnterprise,
                                EndOfServicingLtsc = f.EndOfServicingLtsc
                            })
                            .ToArray()
                    })
                    .ToArray();

                // Only captions with no catalog name are kept, and their counts are summed across
                // builds: one caption seen on builds A and B with 3 and 4 devices reports 7.
                var unmatchedOsCaptions = matched
                    .Where(m => m.OsName == null)
                    .GroupBy(m => m.OsCaption)
                    .Select(g => new
                    {
                        OsCaption = g.Key,
                        DeviceCount = g.Sum(x => x.Count)
                    })
                    .OrderByDescending(c => c.DeviceCount)
                    .ThenBy(c => c.OsCaption)
                    .Select(c => new OsCaptionCount
                    {
                        OsCaption = c.OsCaption,
                        DeviceCount = c.DeviceCount
                    })
                    .ToArray();

                var catalog = new OsServicingCatalog();
                // Only the UTC date is kept, so the time is midnight.
                catalog.EvaluatedOnUtc = DateTime.UtcNow.Date;
                catalog.OperatingSystems = operatingSystems;
                catalog.UnmatchedOsCaptions = unmatchedOsCaptions;
                return catalog;
            }
        }

        /// <summary>
        /// Upserts one family, keyed by trimmed OS name and major, creating the OS entry when it
        /// does not exist yet.
        /// </summary>
        public OsServicingRefreshResult SetOsServicingFamily(
            OsServicingFamilyUpdate update)
        {
            if (update == null)
            {
                throw new ArgumentNullException(nameof(update));
            }

            // Trimming means " Windows 11 " and "Windows 11" refer to the same catalog entry.
            var osName = (update.OsName ?? string.Empty).Trim();
            if (string.IsNullOrEmpty(osName))
            {
                throw new ArgumentException(
                   "OsName is required - it is the catalog name matched against the agent's OS caption.",
                   nameof(update));
            }

            // Zero and negative majors are rejected; only a positive build number can identify a
            // family.
            if (update.Major <= 0)
            {
                throw new ArgumentException(
                   "Major must be the feature version's major build number, e.g. 26200.",
                   nameof(update));
            }

            // A family with no date at all is rejected, since it carries no servicing information.
            var hasAnyEndOfServicingDate =
                update.EndOfServicingConsumer.HasValue
             || update.EndOfServicingEnterprise.HasValue
             || update.EndOfServicingLtsc.HasValue;

            if (!hasAnyEndOfServicingDate)
            {
                throw new ArgumentException(
                   "At least one end-of-servicing date is required. For Windows Server, set the same extended-support date in all three.",
                   nameof(update));
            }

            using (var context = _dbContextFactory.Create())
            {
                // The lookup uses the trimmed name, so it matches a stored name only when no stray
                // spaces remain.
                var os = context.OperationSystems
               .FirstOrDefault(o => o.Name == osName);
                if (os == null)
                {
                    os = new OperationSystemsEntity { Name = osName };
                    context.OperationSystems.Add(os);
                    // Saved at once so the new OS has its key before the family lookup below
                    // filters on os.Id.
                    context.SaveChanges();
                }

                var family = context.OperationSystemFamilies
            .FirstOrDefault(f => f.OperationSystemId == os.Id && f.Major == update.Major);
                if (family == null)
                {
                    // A new family is added only when none exists for this OS and major, so the
                    // pair is never inserted twice by this method.
                    family = new OperationSystemFamiliesEntity
                    {
                        OperationSystemId = os.Id,
                        Major = update.Major
                    };
                    context.OperationSystemFamilies.Add(family);
                }

                // All four fields are overwritten, so a null date in the update clears a date
                // stored before.
                family.DisplayVersion = update.DisplayVersion;
                family.EndOfServicingConsumer = update.EndOfServicingConsumer;
                family.EndOfServicingEnterprise = update.EndOfServicingEnterprise;
                family.EndOfServicingLtsc = update.EndOfServicingLtsc;

                context.SaveChanges();
            }

            // Runs only after the save succeeded, so the refresh reads the changed catalog.
            return _windowsAgentService.Value.RefreshOsServicingStatusForAllDevices();
        }

        public OsServicingRefreshResult DeleteOsServicingFamily(
            string osName,
            int major)
        {
            // The name is trimmed the same way as in SetOsServicingFamily so both methods address
            // the same entry.
            var name = (osName ?? string.Empty).Trim();
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("osName is required.", nameof(osName));
            }

            using (var context = _dbContextFactory.Create())
            {
                // Matches on the parent OS name and the major; the OS entry itself is left in
                // place even when its last family is removed.
                var family = context.OperationSystemFamilies
            .Include(f => f.OperationSystem)
            .FirstOrDefault(f =>
                f.OperationSystem.Name == name && f.Major == major);
                // A missing family raises ArgumentException tied to major rather than returning
                // quietly, so nothing is saved and no refresh runs.
                if (family == null)
                {
                    throw new ArgumentException(
                  $"No feature version {major} on '{name}'.", nameof(major));
                }

                context.OperationSystemFamilies.Remove(family);
                context.SaveChanges();
            }

            // Recomputes every device after the removal, so devices that matched the deleted
            // family are re-evaluated.
            return _windowsAgentService.Value.RefreshOsServicingStatusForAllDevices();
        }
    }
}
