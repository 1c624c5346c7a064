using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Extensions;
using NodaTime;
using System.Collections.Concurrent;
using System.Xml.Serialization;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    public partial class WindowsAgentController : IWindowsAgentController
    {

        /// <summary>
        /// Returns one page of non-deleted devices with their experience scores, organisation name
        /// and site name for the dashboard. The result carries only Items, not a total count.
        /// </summary>
        public DeviceDexDiagnosticsResult GetDexDashboardDevicesPaged(DexDashboardFilter filter)
        {
            // A page size of zero or below falls back to 25 rows.
            int pageSize = filter.PageSize > 0 ? filter.PageSize : 25;
            var devFilter = new DevicesFilterPaged
            {
                OrgItemId = filter.OrgItemId,
                UserId = filter.UserId > 0 ? filter.UserId : null,
                Deleted = false,
                FilterBand = filter.FilterBand,
                FilterBands = filter.FilterBands,
                FilterNoScore = filter.FilterNoScore,
                Criteria = BuildDexCriteria(filter),
                PageIndex = filter.PageIndex,
                PageSize = pageSize,
                OrderBy = filter.OrderBy
            };

            // The access check runs on the assembled filter before any query is built, so it sees
            // the final organisation and user values.
            CheckDevicesFilterAccess(devFilter);
            using var dbContext = _dbContextFactory.Create();
            var filtered = GetDevicesFilteredQuery(dbContext, devFilter);

            // OrderBy is expected as "field" or "field desc". An unknown field, or a null or empty
            // value, sorts by device ID ascending.
            var orderBy = devFilter.OrderBy?.Split(' ') ?? Array.Empty<string>();
            var orderField = orderBy.Length > 0 ? orderBy[0].Trim().ToLowerInvariant() : "";
            var descending = orderBy.Length > 1 && orderBy[1].Trim()
                .Equals("desc", StringComparison.OrdinalIgnoreCase);

            // This is an inner join, so a device whose ItemID has no service item row is left out
            // of the page.
            var joined = filtered.Join(dbContext.ServiceItems, d => d.ItemID, si => si.ItemID,
                (d, si) => new { d, si });

            // Left join on the location: a device with no matching location is kept, and its
            // LocationName is left at its default.
            var withOrg = joined.SelectMany(
                x => dbContext.OrganizationLocations.Where(l => l.Id == x.d.OrganizationLocationId)
                    .DefaultIfEmpty(),
                (x, loc) => new
                {
                    x.d,
                    OrgName = x.si.ItemName,
                    LocationName = loc != null ? loc.LocationName : default!
                });

            // Field names are compared in lower case, so "Name desc" and "name DESC" sort the same
            // way.
            var ordered = orderField switch
            {
                "name" => descending
                    ? withOrg.OrderByDescending(x => x.d.Name)
                    : withOrg.OrderBy(x => x.d.Name),
                "oscaption" => descending
                    ? withOrg.OrderByDescending(x => x.d.OsCaption)
                    : withOrg.OrderBy(x => x.d.OsCaption),
                "dexscoreoverall" => descending
                    ? withOrg.OrderByDescending(x => x.d.DexScoreOverall)
                    : withOrg.OrderBy(x => x.d.DexScoreOverall),
                "currentuser" => descending
                    ? withOrg.OrderByDescending(x => x.d.CurrentUser)
                    : withOrg.OrderBy(x => x.d.CurrentUser),
                _ => descending
                    ? withOrg.OrderByDescending(x => x.d.ID)
                    : withOrg.OrderBy(x => x.d.ID),
            };

            // PageIndex is zero-based and is not clamped here. For example, index 2 with size 25
            // skips 50 rows and takes rows 51 to 75.
            var paged = ordered
                .Skip(devFilter.PageIndex * pageSize).Take(pageSize);

            DateTime deviceOnlineDate = GetDeviceOnlineDate();

            var result = new DeviceDexDiagnosticsResult();
            var rawRows = new List<DexDashboardPagedRow>();
            // Rows are read and decrypted inside OpenCryptoKey, so the paged query runs only while
            // the key is open.
            dbContext.OpenCryptoKey(() =>
            {
                foreach (var r in paged)
                    rawRows.Add(DecryptAndFillDexDashboardRow(dbContext, r.d, deviceOnlineDate,
                        new ConcurrentDictionary<string, OrganizationDeviceSettings>(),
                        r.OrgName, r.LocationName));
            });
            result.Items = rawRows.Select(MapDexDashboardRow).ToList();
            return result;
        }

        /// <summary>
        /// Uses the same organisation, user, OS, location and connection criteria as the paged
        /// list, but without the reasons mask, band, no-score or paging options.
        /// </summary>
        private static DevicesFilter BuildDexAggregatesFilter(DexDashboardFilter filter) => new()
        {
            OrgItemId = filter.OrgItemId,
            UserId = filter.UserId > 0 ? filter.UserId : null,
            Deleted = false,
            Criteria = new DeviceAdvancedCriteria
            {
                OsCaptionContainsAny =
                    filter.OsCaptionContainsAny is { Length: > 0 } ? filter.OsCaptionContainsAny : null,
                LocationNamesIn = filter.LocationNamesIn is { Length: > 0 } ? filter.LocationNamesIn : null,
                ConnectionType = filter.ConnectionType
            }
        };

        private static DeviceAdvancedCriteria? BuildDexCriteria(DexDashboardFilter filter)
        {
            // A mask of null or 0 is treated as no reasons filter at all.
            var dexReasonsMask = filter.DexReasonsMask is not (null or 0) ? filter.DexReasonsMask : (int?)null;
            return new DeviceAdvancedCriteria
            {
                OsCaptionContainsAny =
                    filter.OsCaptionContainsAny is { Length: > 0 } ? filter.OsCaptionContainsAny : null,
                LocationNamesIn = filter.LocationNamesIn is { Length: > 0 } ? filter.LocationNamesIn : null,
                DexReasonsMask = dexReasonsMask,
                ConnectionType = filter.ConnectionType
            };
        }

        // Another generation of the interface's GetIntuneComplianceProfiles (an Intune devices mirror table no TalleRex.EnterpriseServer.DataBase migration creates): out of the build; WindowsAgentController.IntuneAndDex.cs hands the interface form to .IntuneComplianceProfilesPaged's copy over IntuneComplianceProfile.
#if WA_OTHER_GENERATION
        public async Task<PagedData<IntuneComplianceDevicesProfile>> GetIntuneComplianceProfiles(
            string filterValue,
            string orderBy,
            int pageSize,
            int pageIndex,
            IntuneCompliancePlatformType[] platforms)
        {
            // A page size of zero or below falls back to 15, and a negative page index is treated
            // as 0.
            int normalizedPageSize = pageSize <= 0 ? 15 : pageSize;
            int normalizedPageIndex = Math.Max(pageIndex, 0);

            var filter = new DevicesFilter
            {
                FilterValue = filterValue,
                Platforms = platforms
            };

            using var dbContext = _dbContextFactory.Create();
            CheckDevicesFilterAccess(filter);

            IQueryable<IntuneDevicesMirrorEntity> query =
                BuildIntuneDevicesMirrorQuery(dbContext, filter);

            var searchTerm = filterValue?.Trim();
            if (!string.IsNullOrEmpty(searchTerm))
            {
                // When a search term is present, every row that passes the base filter is loaded
                // into memory and matched there. The count and the page are then taken from that
                // in-memory list.
                string searchLower = searchTerm.ToLowerInvariant();
                // Tras Materialize(): no usar EF.Functions.Like (solo es válido dentro del mismo árbol de traducción).
                query = query.ToList().Where(e =>
                    MatchesIntuneComplianceMirrorSearchTerm(e, searchLower)).AsQueryable();
            }

            // When there is no search term, the count and the page run against the database query.
            int total = query.Count();

            // Sorted by name, as .IntuneComplianceProfilesPaged's copy does; only a second word
            // other than "ASC" sorts descending, so a null or one-word orderBy sorts ascending.
            var orderWords = orderBy?.Split(' ', StringSplitOptions.RemoveEmptyEntries) ?? Array.Empty<string>();
            query = orderWords.Length < 2 || orderWords[1].Equals("ASC", StringComparison.InvariantCultureIgnoreCase)
                ? query.OrderBy(e => e.Name) : query.OrderByDescending(e => e.Name);

            var pageEntities = query.Skip(normalizedPageIndex * normalizedPageSize)
                .Take(normalizedPageSize).ToList();

            var deviceRows = pageEntities.Select(MapIntuneEntityToComplianceDevicesProfile).ToList();
            BindFilterReasonsForDevices(deviceRows);

            return new PagedData<IntuneComplianceDevicesProfile>(deviceRows, total);
        }
#endif

        // Another generation of the interface's GetIntuneComplianceAgentlessProfiles (an agentless devices mirror with e-mail access, credentials and CIPP apps that no TalleRex.EnterpriseServer.DataBase table holds): out of the build; WindowsAgentController.IntuneAndDex.cs hands the interface form to .IntuneCompliance's copy.
#if WA_OTHER_GENERATION
        public async Task<PagedData<IntuneComplianceAgentlessProfile>> GetIntuneComplianceAgentlessProfiles(
            string filterValue,
            string orderBy,
            int pageSize,
            int pageIndex,
            IntuneCompliancePlatformType[] platforms,
            int orgItemId)
        {
            int normalizedPageSize = pageSize <= 0 ? 15 : pageSize;
            int normalizedPageIndex = Math.Max(pageIndex, 0);

            // An organisation id of zero or below means no organisation restriction.
            var filter = new DevicesFilter
            {
                FilterValue = filterValue,
                Platforms = platforms,
                OrgItemId = orgItemId > 0 ? orgItemId : null
            };

            using var dbContext = _dbContextFactory.Create();
            CheckDevicesFilterAccess(filter);

            IQueryable<IntuneDevicesAgentlessMirrorEntity> query =
                BuildIntuneDevicesAgentlessMirrorQuery(dbContext, filter);

            var searchTerm = filterValue?.Trim();
            if (!string.IsNullOrEmpty(searchTerm))
            {
                string searchLower = searchTerm.ToLowerInvariant();
                // As above, a search term makes the filter run in memory over every row the base
                // query returns.
                query = query.ToList().Where(e =>
                    MatchesAgentlessMirrorSearchTerm(e, searchLower)).AsQueryable();
            }

            int total = query.Count();

            // Sorted by name in the same way, as .IntuneCompliance's copy does.
            var orderWords = orderBy?.Split(' ', StringSplitOptions.RemoveEmptyEntries) ?? Array.Empty<string>();
            query = orderWords.Length < 2 || orderWords[1].Equals("ASC", StringComparison.InvariantCultureIgnoreCase)
                ? query.OrderBy(e => e.Name) : query.OrderByDescending(e => e.Name);

            var pageEntities = query.Skip(normalizedPageIndex * normalizedPageSize)
                .Take(normalizedPageSize).ToList();
            var profiles = pageEntities.Select(MapAgentlessMirrorEntity).ToList();
            BindEmailAccess(dbContext, profiles);

            // Credentials are hidden per profile after email access is bound. The app name is then
            // resolved from the name and its display form normalised, in that order.
            foreach (var profile in profiles)
                AgentlessCredentialVisibility.HideWhenComplianceFlagsBlockViewer(profile);

            ResolveCippAppFromNameForAgentlessProfiles(dbContext, profiles);
            NormalizeAppDisplayNameForAgentlessProfiles(profiles);

            return new PagedData<IntuneComplianceAgentlessProfile>(profiles, total);
        }
#endif
    }
}
