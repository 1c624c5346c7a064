/*
 * Builds one page of an application inventory by merging applications reported by device agents
 * with Intune apps, optionally scoped to a single organization. Agent applications are grouped by
 * name in the database, and their version lists and, on request, device names are filled in by
 * extra queries over the same filtered query. Intune apps whose names are not already present are
 * appended with negated ids. The merged list is then sorted and paged in memory, and Total reports
 * the count before paging.
 */
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Helpers;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    public partial class WindowsAgentController : IWindowsAgentController
    {
        public async Task<PagedData<ApplicationInfo>> GetCustomerApplications(int? orgItemId = null, int pageIndex = 0, int pageSize = 0, string searchInput = null, string searchColumn = null, string orderBy = null, bool includeDevices = false, bool isIntuneAppsOnly = false)
        {
            // A null search becomes empty and is upper-cased invariantly before it reaches
            // ApplySearchFilter for both application sources.
            searchInput ??= string.Empty;
            searchInput = searchInput.ToUpperInvariant();

            // With no organization given, the Intune source is always included; otherwise it
            // depends on the organization's offer.
            var isIntuneLicenceActive = !orgItemId.HasValue || _organizationController.Value.OrgHasOfferWithIntuneResourceGroup(orgItemId.Value);

            PagedData<ApplicationInfo> returned;
            // The context is created before the try block, so the finally block disposes it even
            // when a query throws.
            var context = _dbContextFactory.Create();

            try
            {
                var blockedIds = await GetBlockedApplicationIds(context, orgItemId);
                // The set is looked up by Intune app id when building the Intune entries below.
                var blockedSet = new HashSet<int>(blockedIds);

                // This query is reused three times, so the organization filter (at least one
                // non-deleted device of that organization) and the search filter apply to every
                // pass.
                var query = context.Applications
                    .AsNoTracking()
                    .Where(a => !orgItemId.HasValue || a.Device.Any(d => !d.Deleted && d.ItemID == orgItemId.Value))
                    .ApplySearchFilter(searchColumn, searchInput);

                // Rows sharing a name collapse into one entry: Vendor and Id take the group
                // minimum and SortVersion the maximum. DeviceCount counts distinct non-deleted
                // devices, so two rows of one name on device 7 give a count of 1.
                var applicationInfos = await query
                    .GroupBy(a => a.Name)
                    .Select(g => new ApplicationInfoProjection {
                        Name = g.Key,
                        Vendor = g.Min(x => x.Vendor),
                        Id = g.Min(x => x.Id),
                        DeviceCount = g.SelectMany(x => x.Device)
                                       .Where(d => !d.Deleted && (!orgItemId.HasValue || d.ItemID == orgItemId.Value))
                                       .Select(d => d.ID)
                                       .Distinct()
                                       .Count(),
                        SortVersion = g.Max(x => x.Version)
                    })
                    .ToListAsync();

                var apps = applicationInfos;
                var appNames = apps.Select(a => a.Name).ToHashSet();

                // Distinct name and version pairs are fetched separately rather than inside the
                // grouped projection, then grouped in memory by name.
                var rawVersionPairs = await query
                    .Where(a => appNames.Contains(a.Name))
                    .Select(a => new { a.Name, a.Version })
                    .Distinct()
                    .ToListAsync();
                var versionMapping = rawVersionPairs
                    .GroupBy(x => x.Name)
                    .ToDictionary(g => g.Key, g => g.Select(x => x.Version).ToList());

                // GetValueOrDefault leaves VersionList null for a name with no pairs.
                foreach (var app in apps)
                    app.VersionList = versionMapping.GetValueOrDefault(app.Name);

                if (includeDevices)
                {
                    // Device names use FriendlyName when present, else Name. When includeDevices
                    // is false, DeviceNamesList is left unset.
                    var rawDevicePairs = await query
                        .Where(a => appNames.Contains(a.Name))
                        .SelectMany(a => a.Device
                            .Where(d => !d.Deleted && (!orgItemId.HasValue || d.ItemID == orgItemId.Value))
                            .Select(d => new { AppName = a.Name, DeviceName = d.FriendlyName ?? d.Name }))
                        .Distinct()
                        .ToListAsync();
                    var deviceMapping = rawDevicePairs
                        .GroupBy(x => x.AppName)
                        .ToDictionary(g => g.Key, g => g.Select(x => x.DeviceName).ToList());

                    foreach (var app in apps)
                        app.DeviceNamesList = deviceMapping.GetValueOrDefault(app.Name);
                }

                if (isIntuneLicenceActive)
                {
                    // With an organization given, both that organization's apps and apps with no
                    // owner (OrgItemId null) are kept; deleted apps never are.
                    var intuneQuery = context.IntuneApps
                        .AsNoTracking()
                        .ApplySearchFilter(searchColumn, searchInput)
                        .Where(a => !orgItemId.HasValue || a.OrgItemId == null || a.OrgItemId == orgItemId)
                        .Where(a => !a.IsDeleted);

                    var intuneApps = await intuneQuery.ToListAsync();

                    // The business name is resolved once per distinct owner id, not once per app.
                    var ownerOrgNames = intuneApps
                        .Where(a => a.OrgItemId.HasValue)
                        .Select(a => a.OrgItemId.Value)
                        .Distinct()
                        .ToDictionary(id => id, id => Globals.Organization.Org_GetBusinessName(id));

                    // An Intune app whose name matches an agent application is dropped, so the
                    // agent entry wins.
                    var intuneProjectedApps = intuneApps
                        .Where(a => !appNames.Contains(a.Name))
                        .ToList();
                    // Negating the id, for example 12 to -12, separates Intune entries from agent
                    // ids. The owner's name is shown as the device name only when a specific
                    // organization was requested.
                    apps.AddRange(intuneProjectedApps.Select(a =>
                        new ApplicationInfoProjection {
                            Name = a.Name,
                            Vendor = a.Vendor,
                            Id = -a.Id,
                            DeviceCount = (a.OrgItemId ?? 0) > 0 ? 1 : 0,
                            SortVersion = a.Version,
                            VersionList = [a.Version],
                            DeviceNamesList = orgItemId == null || a.OrgItemId == null
                                ? null
                                : ownerOrgNames.TryGetValue(a.OrgItemId.Value, out var name) ? [name] : null,
                            UpdatesBlocked = blockedSet.Contains(a.Id),
                            IntuneAppId = a.Id
                        }
                    ));

                    // Keeps only entries with a positive IntuneAppId, which the Intune entries
                    // above always have when their ids are positive.
                    if (isIntuneAppsOnly)
                        apps = apps.Where(a => a.IntuneAppId > 0).ToList();
                }
                else if (isIntuneAppsOnly)
                {
                    // Without the licence, an Intune-only request yields an empty page with Total
                    // 0.
                    apps = [];
                }

                // The total is taken before paging so callers can count pages.
                var filteredLength = apps.Count;

                if (string.IsNullOrEmpty(orderBy)) orderBy = "Name";

                // For example, "DeviceCount desc" gives column DeviceCount, descending. Any second
                // word other than ASC means descending, and an unknown column falls back to Name.
                var orderByParts = orderBy.Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                var isAscending = orderByParts.Length < 2 || orderByParts[1].Equals("ASC", StringComparison.InvariantCultureIgnoreCase);
                var orderColumn = orderByParts[0];

                apps = orderColumn switch {
                    nameof(ApplicationInfo.Version) => isAscending
                        ? [.. apps.OrderBy(a => a.SortVersion)]
                        : [.. apps.OrderByDescending(a => a.SortVersion)],
                    nameof(ApplicationInfo.Vendor) => isAscending
                        ? [.. apps.OrderBy(a => a.Vendor)]
                        : [.. apps.OrderByDescending(a => a.Vendor)],
                    nameof(ApplicationInfo.DeviceCount) => isAscending
                        ? [.. apps.OrderBy(a => a.DeviceCount)]
                        : [.. apps.OrderByDescending(a => a.DeviceCount)],
                    nameof(ApplicationInfo.UpdatesBlocked) => isAscending
                        ? [.. apps.OrderBy(a => a.UpdatesBlocked)]
                        : [.. apps.OrderByDescending(a => a.UpdatesBlocked)],
                    nameof(ApplicationInfo.OwnerOrgName) => isAscending
                        ? [.. apps.OrderBy(a => a.OwnerOrgName ?? string.Empty)]
                        : [.. apps.OrderByDescending(a => a.OwnerOrgName ?? string.Empty)],
                    _ => isAscending
                        ? [.. apps.OrderBy(a => a.Name)]
                        : [.. apps.OrderByDescending(a => a.Name)]
                };

                // For example, pageIndex 2 with pageSize 25 skips 50 entries. The default pageSize
                // of 0 returns no rows while Total still counts them.
                var data = apps
                .Skip(pageIndex * pageSize)
                .Take(pageSize)
                .Select(a => a.ToApplicationInfo())
                .ToArray();

                returned = new PagedData<ApplicationInfo> { Data = data, Total = filteredLength };
            }
            finally
            {
                await context.DisposeAsync();
            }

            return returned;
        }
    }
}
