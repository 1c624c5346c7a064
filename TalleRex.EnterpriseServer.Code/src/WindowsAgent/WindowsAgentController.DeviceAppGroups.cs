/*
 * Handles device app groups (named, risk-rated sets of app names) in the database, and also builds
 * device search criteria from a dashboard filter, assembles device map entries and checks caller
 * access for device filters. Each database method opens its own context from _dbContextFactory and
 * disposes it on return, so calls share nothing but the database. App names are trimmed, blanks
 * dropped and matches made case-insensitively in memory when adding, removing and looking up
 * membership. The map method loads at most 250 devices, fills IP geolocation details on them, then
 * builds one DeviceMapInfo per device, with climate values only for devices that have a last
 * state.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Common;
using Microsoft.Azure.Devices;

using TalleRex.EnterpriseServer.Code.WindowsAgent.Services;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    public partial class WindowsAgentController : IWindowsAgentController
    {
        // ──────────────── Dashboard filter → criteria builder ────────────────

        private static DeviceAdvancedCriteria BuildCriteria(UpdateDashboardFilter filter, List<OsCatalogEntry> catalog)
        {
            // Each filter array maps to one criteria field, and a null or empty array leaves that
            // field null. OsTypes and Locations pass through unchanged, while editions and display
            // versions are first turned into caption patterns using the OS catalog.
            var criteria = new DeviceAdvancedCriteria();

            criteria.OsCaptionContainsAny = filter.OsTypes is { Length: > 0 } ? filter.OsTypes : null;
            criteria.OsCaptionLikeAny = filter.OsEditions is { Length: > 0 }
                ? WindowsUpdateDashboardRules.GetEditionPatterns(filter.OsEditions, catalog)
                : null;
            criteria.OsCaptionAndBuildLikeAny = filter.OsDisplayVersions is { Length: > 0 }
                ? WindowsUpdateDashboardRules.GetFeatureVersionPatterns(filter.OsDisplayVersions, catalog)
                : null;
            criteria.LocationNamesIn = filter.Locations is { Length: > 0 } ? filter.Locations : null;

            return criteria;
        }

        #region Device app groups

        public async Task<List<DeviceAppGroupInfo>> GetDeviceAppGroups()
        {
            await using var db = _dbContextFactory.Create();

            // Member count and names are part of the projection, so they come back in the same
            // query as the group; the list is sorted by name.
            return await db.DeviceAppGroups
                .AsNoTracking()
                .Select(g => new DeviceAppGroupInfo
                {
                    Id = g.Id,
                    Name = g.Name,
                    Description = g.Description,
                    RiskLevel = g.RiskLevel,
                    LastUpdated = g.LastUpdated,
                    AppCount = g.Members.Count(),
                    AppNames = g.Members.Select(m => m.AppName).ToList()
                })
                .OrderBy(g => g.Name)
                .ToListAsync();
        }

        public async Task<DeviceAppGroupInfo> GetDeviceAppGroup(int id)
        {
            await using var db = _dbContextFactory.Create();

            // Returns null when no group has the given id.
            return await db.DeviceAppGroups
                .AsNoTracking()
                .Where(g => g.Id == id)
                .Select(g => new DeviceAppGroupInfo
                {
                    Id = g.Id,
                    Name = g.Name,
                    Description = g.Description,
                    RiskLevel = g.RiskLevel,
                    LastUpdated = g.LastUpdated,
                    AppCount = g.Members.Count(),
                    AppNames = g.Members.Select(m => m.AppName).ToList()
                })
                .FirstOrDefaultAsync();
        }

        public async Task<int> CreateDeviceAppGroup(DeviceAppGroupInfo info)
        {
            if (info == null) throw new ArgumentNullException(nameof(info));
            // A null, empty or whitespace-only name is rejected before any database work is done.
            if (string.IsNullOrWhiteSpace(info.Name)) throw new ArgumentException("Name is required.");

            await using var db = _dbContextFactory.Create();

            // The name check runs before the insert, and a match raises InvalidOperationException
            // instead of adding a second group.
            var exists = await db.DeviceAppGroups.AnyAsync(g => g.Name == info.Name);
            if (exists) throw new InvalidOperationException($"A device app group named '{info.Name}' already exists.");

            var entity = new DeviceAppGroupEntity
            {
                Name = info.Name.Trim(),
                Description = info.Description,
                RiskLevel = info.RiskLevel,
                LastUpdated = DateTimeOffset.UtcNow
            };

            db.DeviceAppGroups.Add(entity);
            await db.SaveChangesAsync();
            // EF Core fills in the generated key during SaveChangesAsync, so Id is read only after
            // saving.
            return entity.Id;
        }

        public async Task UpdateDeviceAppGroup(DeviceAppGroupInfo info)
        {
            if (info == null) throw new ArgumentNullException(nameof(info));
            if (string.IsNullOrWhiteSpace(info.Name)) throw new ArgumentException("Name is required.");

            await using var db = _dbContextFactory.Create();

            // The entity is tracked here, so the property changes below are written by
            // SaveChangesAsync without an explicit Update call.
            var entity = await db.DeviceAppGroups.FirstOrDefaultAsync(g => g.Id == info.Id);
            if (entity == null) throw new InvalidOperationException($"Device app group {info.Id} not found.");

            // The group being edited is excluded, so saving a group under its current name does
            // not count as a duplicate.
            var duplicateExists = await db.DeviceAppGroups.AnyAsync(g => g.Id != info.Id && g.Name == info.Name);
            if (duplicateExists) throw new InvalidOperationException($"A device app group named '{info.Name}' already exists.");

            entity.Name = info.Name.Trim();
            entity.Description = info.Description;
            entity.RiskLevel = info.RiskLevel;
            entity.LastUpdated = DateTimeOffset.UtcNow;

            await db.SaveChangesAsync();
        }

        public async Task DeleteDeviceAppGroup(int id)
        {
            await using var db = _dbContextFactory.Create();

            // Members are loaded with the group so the emptiness check below sees them; an unknown
            // id makes the whole method a silent no-op.
            var entity = await db.DeviceAppGroups
                .Include(g => g.Members)
                .FirstOrDefaultAsync(g => g.Id == id);

            if (entity != null)
            {
                // Apps must be removed first, so deleting a non-empty group throws and leaves it
                // unchanged.
                if (entity.Members != null && entity.Members.Count > 0)
                    throw new InvalidOperationException("Cannot delete a group that still contains apps. Remove all apps first.");

                db.DeviceAppGroups.Remove(entity);
                await db.SaveChangesAsync();
            }
        }

        public async Task AddAppsToDeviceAppGroup(int groupId, string[] appNames)
        {
            // A null or empty list returns before a context is opened, so LastUpdated is not
            // touched.
            if (appNames == null || appNames.Length == 0) return;

            await using var db = _dbContextFactory.Create();

            var entity = await db.DeviceAppGroups
                .Include(g => g.Members)
                .FirstOrDefaultAsync(g => g.Id == groupId);

            if (entity == null) throw new InvalidOperationException($"Device app group {groupId} not found.");

            // Blanks are dropped, names trimmed and duplicates folded ignoring case, e.g. ["Zoom",
            // " zoom ", ""] becomes ["Zoom"].
            var normalizedAppNames = appNames
                .Where(n => !string.IsNullOrWhiteSpace(n))
                .Select(n => n.Trim())
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();

            // Existing members are matched ignoring case, so adding "ZOOM" to a group that already
            // holds "Zoom" adds nothing.
            var existingApps = new HashSet<string>(
                entity.Members.Select(m => m.AppName),
                StringComparer.OrdinalIgnoreCase);

            foreach (var appName in normalizedAppNames.Where(n => !existingApps.Contains(n)).ToList())
            {
                db.DeviceAppGroupMembers.Add(new DeviceAppGroupMemberEntity
                {
                    DeviceAppGroupId = groupId,
                    AppName = appName
                });
            }

            // LastUpdated is bumped whenever the input was non-empty, even if every name was
            // already a member.
            entity.LastUpdated = DateTimeOffset.UtcNow;
            await db.SaveChangesAsync();
        }

        public async Task RemoveAppsFromDeviceAppGroup(int groupId, string[] appNames)
        {
            if (appNames == null || appNames.Length == 0) return;

            await using var db = _dbContextFactory.Create();

            var normalized = new HashSet<string>(
                appNames.Where(n => !string.IsNullOrWhiteSpace(n)).Select(n => n.Trim()),
                StringComparer.OrdinalIgnoreCase);

            // All members of the group are loaded first and filtered in memory, so the
            // case-insensitive set decides the match; an unknown group yields an empty list.
            var members = (await db.DeviceAppGroupMembers
                .Where(m => m.DeviceAppGroupId == groupId)
                .ToListAsync())
                .Where(m => normalized.Contains(m.AppName))
                .ToList();

            // Nothing is saved and LastUpdated stays as it was when no listed app was a member.
            if (members.Count > 0)
            {
                db.DeviceAppGroupMembers.RemoveRange(members);

                var entity = await db.DeviceAppGroups.FirstOrDefaultAsync(g => g.Id == groupId);
                if (entity != null) entity.LastUpdated = DateTimeOffset.UtcNow;

                await db.SaveChangesAsync();
            }
        }

        public Task<Dictionary<string, DeviceAppGroupAppInfo>> GetDeviceAppGroupMembershipByAppNames(string[] appNames)
        {
            // The lookup runs synchronously on a thread-pool thread and its context is disposed
            // when the lambda returns.
            return Task.Run(() =>
            {
                using var db = _dbContextFactory.Create();

                var normalized = appNames
                    .Where(n => !string.IsNullOrWhiteSpace(n))
                    .Select(n => n.Trim())
                    .Distinct(StringComparer.OrdinalIgnoreCase)
                    .ToList();

                // Rows are grouped by name ignoring case; when an app belongs to more than one
                // group, the first loaded row decides the result, and a missing group gives an
                // empty name and Unknown risk.
                return db.DeviceAppGroupMembers
                    .AsNoTracking()
                    .Where(m => normalized.Contains(m.AppName))
                    .Include(m => m.DeviceAppGroup)
                    .ToList()
                    .GroupBy(m => m.AppName, StringComparer.OrdinalIgnoreCase)
                    .ToDictionary(
                        g => g.Key,
                        g => new DeviceAppGroupAppInfo
                        {
                            GroupId = g.First().DeviceAppGroupId,
                            GroupName = g.First().DeviceAppGroup?.Name ?? string.Empty,
                            RiskLevel = g.First().DeviceAppGroup?.RiskLevel ?? DeviceAppRiskLevel.Unknown
                        },
                        StringComparer.OrdinalIgnoreCase);
            });
        }

        #endregion

        #region Map helpers

        /// <summary>
        /// The cutoff uses the server's local clock, and GetDevicesOnMapByFilter compares each
        /// device's LastSeen against it.
        /// </summary>
        private static DateTime GetDeviceOnlineDate()
        {
            // devices are online if they were online for the last 10 minutes
            return DateTime.Now.AddSeconds(-600);
        }

        /// <summary>
        /// MCP search tools: avoid huge queries / map API limits.
        /// </summary>
        private static void ClampAiDevicePageSize(DevicesFilterPaged filter)
        {
            // A size of 0, a negative size or one above the maximum is replaced by
            // MaxAiDevicePageSize; any value from 1 up to the maximum is kept.
            if (filter.PageSize <= 0 || filter.PageSize > MaxAiDevicePageSize)
                filter.PageSize = MaxAiDevicePageSize;
        }

        public async Task<DeviceMapInfo[]> GetDevicesOnMapByFilter(DevicesFilterPaged filter, bool geoLocationApiEnabled)
        {
            var onlineDate = GetDeviceOnlineDate();

            // This changes the caller's filter object: any status other than Online turns on the
            // last-seen date filter.
            if (filter.FilterOnlineStatus != DeviceOnlineStatusFilter.Online)
                filter.UseFilterLastSeenDate = true;

            using var db = _dbContextFactory.Create();

            var query = GetDevicesOnMapQuery(db, filter, onlineDate);
            // The result is capped at 250 devices whatever the filter's paging says.
            query = query.Take(250);
            var queryResults = await query.ToArrayAsync();
            // Geolocation details are filled on the whole loaded array before the per-device loop
            // reads it.
            FillIpGeolocationDetails(queryResults);

            var devices = new List<DeviceMapInfo>();
            foreach (var device in queryResults)
            {
                // Only the first last-state row and the first successful hardware record are used
                // for each device.
                var lastState = device.DeviceLastStates?.FirstOrDefault();
                var hardware = firstHardwareSuccess(device.DeviceHardwares);

                if (lastState != null)
                {
                    // Heat index and dew point are computed from the last temperature and humidity
                    // in both units; only the Celsius values go into the result.
                    var (heatIndexC, heatIndexF) = HeatIndex.ComputeHeatIndex(lastState.TemperatureC, lastState.HumidityPercent);
                    var (dewPointC, dewPointF) = DewPoint.ComputeDewPoint(lastState.TemperatureC, lastState.HumidityPercent);

                    var info = new DeviceMapInfo
                    {
                        Id = device.Id,
                        Name = device.Name,
                        Address = device.Address,
                        Plugins = device.DevicePlugins?.Select(p => p.PluginId)?.ToArray(),

                        Latitude = (double?)lastState.Lat,
                        Longitude = (double?)lastState.Lon,

                        Username = device.Username,
                        FullName = device.FullName,
                        Location = device.Location,
                        IpAddress = device.IpAddress,
                        LastSeen = device.LastSeen,
                        Platform = device.WindowsPlatform,
                        IsOnline = device.LastSeen == null ? false : device.LastSeen >= onlineDate,

                        TemperatureC = lastState.TemperatureC,
                        HeatIndexC = heatIndexC,
                        DewPointC = dewPointC,
                        HumidityPercent = lastState.HumidityPercent,

                        FreeDriveSpace = hardware?.FreeDriveSpace,
                        TotalDriveSpace = hardware?.TotalDriveSpace,
                        DeviceTime = GetDeviceTime(device.TimeOffset),

                        OrgAssetTag = device.OrgAssetTag,
                        CompanyAssetTag = device.CompanyAssetTag,
                    };

                    // Coordinates come from the last state, and FillGeoLocation then runs with the
                    // API flag passed in.
                    FillGeoLocation(info, geoLocationApiEnabled);
                    devices.Add(info);
                }
                else
                {
                    // Without a last state there are no coordinates or climate values, and Plugins
                    // holds plugin names rather than plugin ids.
                    var info = new DeviceMapInfo
                    {
                        Id = device.Id,
                        Name = device.Name,
                        Address = device.Address,
                        Plugins = device.DevicePlugins?.Select(p => p.Plugin?.Name)?.ToArray(),

                        Username = device.Username,
                        FullName = device.FullName,
                        Location = device.Location,
                        IpAddress = device.IpAddress,
                        LastSeen = device.LastSeen,
                        Platform = device.WindowsPlatform,
                        IsOnline = device.LastSeen == null ? false : device.LastSeen >= onlineDate,

                        FreeDriveSpace = hardware?.FreeDriveSpace,
                        TotalDriveSpace = hardware?.TotalDriveSpace,
                        DeviceTime = GetDeviceTime(device.TimeOffset),

                        OrgAssetTag = device.OrgAssetTag,
                        CompanyAssetTag = device.CompanyAssetTag,
                    };

                    // The context is passed along, so a computed location can be written back for
                    // this device.
                    persistIfNeedAndComputeGeoLocation(info, geoLocationApiEnabled, device, db);

                    devices.Add(info);
                }
            }

            return devices.ToArray();
        }

        #endregion

        #region Security checks

        private void CheckDevicesFilterAccess(DevicesFilter filter)
        {
            // An org item list takes precedence: every distinct id in it is checked, and the
            // single id and fleet-wide checks are skipped.
            if (filter.OrgItemIds != null && filter.OrgItemIds.Length > 0)
            {
                foreach (var orgItemId in filter.OrgItemIds.Distinct())
                    _securityContext.CheckAccess(orgItemId);
                return;
            }

            // A single positive org item id is checked only when no list was given.
            if (filter.OrgItemId is > 0)
            {
                _securityContext.CheckAccess(filter.OrgItemId.Value);
                return;
            }

            // With no org scope the caller needs fleet-wide access, and a positive UserId adds a
            // check on that user only in this case.
            _securityContext.CheckAccessFleetWide();

            if (filter.UserId is > 0)
                _securityContext.CheckAccessToUserId(filter.UserId.Value);
        }

        #endregion
    }
}
