using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Services;
using Microsoft.EntityFrameworkCore;
using NodaTime;
using System.Collections.Concurrent;
using System.Text.Json;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    public partial class WindowsAgentController : IWindowsAgentController
    {
        /// <summary>
        /// Returns the user's non-deleted devices, optionally narrowed to one type. A null ItemID
        /// is returned as 0.
        /// </summary>
        public async Task<DeviceInfo[]> GetDevices(int userId, DeviceType? deviceType)
        {
            _securityContext.CheckAccessToUserId(userId);
            using var db = _dbContextFactory.Create();

            var query = db.Device.Where(x =>
                x.ServiceItem.Package.UserID == userId &&
                !x.Deleted);

            if (deviceType.HasValue)
                query = query.Where(x => x.DeviceType == (int)deviceType);

            return await query
                .Select(x => new DeviceInfo
                {
                    ID = x.ID,
                    Guid = x.Guid,
                    Name = x.Name,
                    AssetId = x.AssetId,
                    ItemID = x.ItemID ?? 0,
                })
                .ToArrayAsync();
        }

        // Another generation's map view (Device HostName/SiteName/State/MonitoredStateOnline/OnDutyPeriods, DeviceState, NodaInstantWrapper: no TalleRex.EnterpriseServer.DataBase column or type); nothing calls it: out of the build.
#if WA_OTHER_GENERATION
        /// <summary>
        /// Builds map entries for one user's non-deleted devices. Database-side filters run first.
        /// Login, distance and monitored-state filters then run in memory on the projected list.
        /// </summary>
        public async Task<DeviceMapInfo[]> GetDeviceGEOLocationMap(DevicesFilterPaged filter, bool geoLocationApiEnabled)
        {
            _securityContext.CheckAccessToUserId(filter.UserId);
            await using var db = _dbContextFactory.Create();

            var query = db.Device.Where(x =>
                x.ServiceItem.Package.UserID == filter.UserId &&
                !x.Deleted)
                .AsQueryable();

            //Filter
            if (filter.DeviceType.HasValue)
                query = query.Where(x => x.DeviceType == (int)filter.DeviceType);

            // This combines with the DeviceType filter above, so if both are set, the two values
            // must be equal or nothing matches.
            if (filter.RMMProvider != DeviceType.Unknown)
                query = query.Where(x => x.DeviceType == (int)filter.RMMProvider);

            if (filter.ItemID.HasValue)
                query = query.Where(x => x.ItemID == filter.ItemID);

            if (filter.GroupCommaSeparated.HasValue())
            {
                // int.Parse throws on any non-numeric entry. Empty entries such as "1,,2" are
                // dropped first.
                var groupIds = filter.GroupCommaSeparated
                    .Split(',', StringSplitOptions.RemoveEmptyEntries)
                    .Select(int.Parse);

                query = query.Where(x => x.NotificationGroup.Any(g => groupIds.Contains(g.ID)));
            }

            if (filter.DeviceStateOnline.HasValue)
                query = query.Where(x => x.State == (filter.DeviceStateOnline == true ? DeviceState.Connected : DeviceState.Disconnected));

            if (filter.MonitoredStateOnline.HasValue())
                query = query.Where(x => x.MonitoredStateOnline == filter.MonitoredStateOnline);

            if (filter.DeviceStateMaintenance.HasValue)
                query = query.Where(x => x.State == (filter.DeviceStateMaintenance == true ? DeviceState.Maintenance : DeviceState.Connected));

            if (filter.HostnameMatch.HasValue())
                query = query.Where(x => EF.Functions.Like(x.HostName, $"%{filter.HostnameMatch}%"));

            // This cache lives only for this call.
            var connectionAlertMinsBySettingId = new Dictionary<int, int>();
            var nodaNow = NodaTime.SystemClock.Instance.GetCurrentInstant();

            // Pull only what we need to project and filter
            var entities = query
                .Select(d => new
                {
                    d.ID,
                    d.Guid,
                    d.ItemID,
                    d.SettingId,
                    d.DeviceType,
                    d.Name,
                    d.AssetId,
                    d.HostName,
                    d.FriendlyName,
                    d.SiteName,
                    d.MonitoredStateOnline,
                    d.State,
                    d.OnDutyPeriods,
                    d.ConnectedAt,
                    d.DisconnectedAt,
                    d.DeviceIconData,
                    d.CustomGreenScreenOfDeathColor,
                    AllTags = d.Tags.Distinct().ToList(),
                    AllNotifGroups = d.NotificationGroup.Select(g => new { g.ID, g.HexColor, g.Icon, g.Name }).ToList(),
                })
                .ToList();

            var result = entities.Select(e =>
            {
                var lastLogin = JsonSerializer.Deserialize<NodaInstantWrapper>(e.OnDutyPeriods)?.Text;

                var state = e.State == DeviceState.Connected
                    ? "online"
                    : e.State == DeviceState.Maintenance
                        ? "snooze"
                        : "offline";

                string? stateReason = null;
                // A reason is given only while the current disconnect is newer than the last
                // connect, which ignores stale disconnect timestamps.
                if (e.State == DeviceState.Disconnected
                    && e.DisconnectedAt.HasValue
                    && e.ConnectedAt.HasValue
                    && e.DisconnectedAt.Value >= e.ConnectedAt.Value)
                {
                    if (e.MonitoredStateOnline is "Hard Offline" or "Failure" or "Timeout")
                    {
                        // Thresholds are cached by SettingId (null maps to 0), so each setting is
                        // looked up only once per call. A missing setting gives 0, which makes any
                        // qualifying disconnect count.
                        if (!connectionAlertMinsBySettingId.TryGetValue(e.SettingId ?? 0, out var alertMins))
                        {
                            alertMins = _windowsAgentService.Value
                                .GetWinAgentSettingsBySettingId(e.ItemID ?? 0, e.SettingId, (DeviceType)e.DeviceType)
                                ?[WinAgentSettingsKey.ConnectionAlertsMins].IntValue ?? 0;

                            connectionAlertMinsBySettingId[e.SettingId ?? 0] = alertMins;
                        }

                        var timeSinceDisconnect = nodaNow - NodaTime.Instant.FromDateTimeUtc(e.DisconnectedAt.Value.ToUniversalTime());

                        // For example, with alertMins = 15, a device disconnected 20 minutes ago
                        // gets a reason and one disconnected 10 minutes ago gets none.
                        if (timeSinceDisconnect.TotalMinutes >= alertMins)
                            stateReason = state == "online" ? e.MonitoredStateOnline : JsonSerializer.Serialize(new { i = state, r = e.MonitoredStateOnline });
                    }
                }

                return new DeviceMapInfo
                {
                    ID = e.ID,
                    Guid = e.Guid,
                    HostName = e.HostName,
                    FriendlyName = e.FriendlyName,
                    SiteName = e.SiteName,
                    Tags = e.AllTags,
                    LastLogin = lastLogin,
                    State = state,
                    StateReason = stateReason,
                    MonitoredStateOnline = e.MonitoredStateOnline,
                    DeviceIconData = e.DeviceIconData,
                    Type = (int)e.DeviceType,
                    CustomGreenScreenOfDeathColor = e.CustomGreenScreenOfDeathColor,
                    AllNotifGroups = e.AllNotifGroups.Select(g => new DeviceMapNotifGroup
                    {
                        ID = g.ID,
                        HexColor = g.HexColor,
                        Icon = g.Icon,
                        Name = g.Name,
                    })
                    .ToList(),
                };
            }).AsEnumerable();

            if (filter.LastLoginLess.HasValue)
                result = result.Where(x =>
                {
                    if (x.LastLogin == null)
                        return false;

                    // Keeps devices whose last login is later than now plus the offset. A negative
                    // offset such as -3600000 ms keeps logins from within the past hour.
                    return SystemClock.Instance.GetCurrentInstant().Plus(Duration.FromMilliseconds(filter.LastLoginLess.Value)) < Instant.FromDateTimeUtc(x.LastLogin.Value);
                });

            if (filter.LastLoginGreater.HasValue)
                result = result.Where(x => 
                {
                    if (x.LastLogin == null)
                        return false;

                    // The mirror of the check above: keeps last logins at or before now plus the
                    // offset. With -3600000 ms, that keeps logins at least an hour old.
                    return SystemClock.Instance.GetCurrentInstant().Plus(Duration.FromMilliseconds(filter.LastLoginGreater.Value)) >= Instant.FromDateTimeUtc(x.LastLogin.Value);
                });

            if (geoLocationApiEnabled && filter.LocationLatitude.HasValue && filter.LocationLongitude.HasValue && filter.MaxDistanceMeters.HasValue)
            {
                result = result
                    .Select(x => new
                    {
                        Site = x,
                        Distance = distance(x.Latitude ?? 0, x.Longitude ?? 0, filter.LocationLatitude.Value, filter.LocationLongitude.Value, 'K') * 1000
                    })
                    .Where(x => x.Distance < filter.MaxDistanceMeters)
                    .OrderBy(x => x.Distance)
                    .Select(x => x.Site);
            }

            // MonitoredStateOnline is filtered in the database earlier and checked again here on
            // the projected results.
            if(filter.MonitoredStateOnline != null)
                result = result.Where(x => { return x.MonitoredStateOnline == filter.MonitoredStateOnline; });

            return result.ToArray();
        }
#endif

        /// <summary>
        /// Collects disconnected devices whose alert is still due: no alert sent yet, no
        /// reconnection recorded, and the device belongs to at least one notification group, so
        /// someone can receive it.
        /// </summary>
        private async Task<IReadOnlyList<DeviceConnectionAlertPending>> GetPendingDeviceConnectionAlertsAsync()
        {
            await using var db = _dbContextFactory.Create();

            var pendingRows = await db.DeviceConnectionAlertState
                .Where(state => state.AlertSentAt == null
                             && state.ConnectedAt == null
                            )
                .Join(
                    db.Device,
                    state => state.DeviceId,
                    device => device.ID,
                    (state, device) => new { state, device })
                .Where(x => x.device.NotificationGroup.Any())
                .Select(x => new
                {
                    x.state.DeviceId,
                    x.state.DisconnectedAt,
                    x.device.Name,
                    x.device.FriendlyName,
                    x.device.SettingId,
                    x.device.ItemID,
                    x.device.DeviceType
                })
                .ToListAsync();

            // Returning early skips the settings lookups when there is nothing pending.
            if (!pendingRows.Any())
                return Array.Empty<DeviceConnectionAlertPending>();

            var now = DateTime.Now;
            var result = new List<DeviceConnectionAlertPending>();

            foreach (var p in pendingRows)
            {
                var cfg = _windowsAgentService.Value
                    .GetWinAgentSettingsBySettingId(p.ItemID ?? 0, p.SettingId, (DeviceType)p.DeviceType);

                var minutes = cfg?[WinAgentSettingsKey.ConnectionAlertsMins].IntValue ?? 0;
                // A missing setting or a threshold of zero or less turns alerts off for that
                // device. The map view instead treats a missing threshold as 0 and reports at
                // once.
                if (minutes <= 0) continue;

                // Alert only once the outage has reached the threshold. For example, with a
                // 15-minute threshold, a device disconnected 10 minutes ago is skipped and one
                // disconnected 20 minutes ago is added.
                if ((now - p.DisconnectedAt).TotalMinutes < minutes) continue;

                result.Add(new DeviceConnectionAlertPending
                {
                    DeviceId = p.DeviceId,
                    DisconnectedAt = p.DisconnectedAt,
                    ConnectionAlertsMins = minutes,
                    Name = p.Name,
                    FriendlyName = p.FriendlyName,
                });
            }

            return result;
        }
    }
}
