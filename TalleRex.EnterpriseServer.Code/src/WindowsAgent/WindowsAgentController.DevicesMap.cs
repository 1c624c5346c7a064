using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    // What GetDevicesOnMapByFilter (WindowsAgentController.DeviceAppGroups) reads: the filtered devices (DeviceFull) with their
    // location, asset, last state, hardware readings and plug-ins (TalleRex.EnterpriseServer.DataBase Migration5051), and the IP geolocation the
    // devices' external addresses have.
    public partial class WindowsAgentController
    {
        /// <summary>Without an online filter the map shows the devices seen within these days.</summary>
        private const int MapLastSeenDays = 30;

        /// <summary>A device as the map reads it.</summary>
        private sealed class DeviceOnMap
        {
            public int Id { get; set; }
            public int? ItemId { get; set; }
            public string Name { get; set; }
            public string Address { get; set; }
            public string Username { get; set; }
            public string FullName { get; set; }
            public string Location { get; set; }
            public string IpAddress { get; set; }
            public DateTime? LastSeen { get; set; }
            public string WindowsPlatform { get; set; }
            /// <summary>The time zone (IANA or Windows id) of the device's IP geolocation.</summary>
            public string TimeOffset { get; set; }
            public string OrgAssetTag { get; set; }
            public string CompanyAssetTag { get; set; }
            public int? IpGeolocationDataId { get; set; }
            public List<DeviceLastStatesEntity> DeviceLastStates { get; set; }
            public List<DeviceHardwaresEntity> DeviceHardwares { get; set; }
            public List<DevicePluginsEntity> DevicePlugins { get; set; }
        }

        /// <summary>
        /// The devices the filter selects (GetDevicesFilteredQuery), narrowed by their last heartbeat: the online ones
        /// (seen since onlineDate), the offline ones, and with UseFilterLastSeenDate those seen within MapLastSeenDays;
        /// the most recently seen first, each with its newest state and hardware readings first.
        /// </summary>
        private IQueryable<DeviceOnMap> GetDevicesOnMapQuery(EnterpriseServerContext db, DevicesFilterPaged filter, DateTime onlineDate)
        {
            var devices = GetDevicesFilteredQuery(db, filter);
            if (filter.FilterOnlineStatus == DeviceOnlineStatusFilter.Online)
                devices = devices.Where(d => d.LastHeartbeat >= onlineDate);
            else if (filter.FilterOnlineStatus == DeviceOnlineStatusFilter.Offline)
                devices = devices.Where(d => d.LastHeartbeat < onlineDate);
            if (filter.UseFilterLastSeenDate)
            {
                var lastSeenFrom = onlineDate.AddDays(-MapLastSeenDays);
                devices = devices.Where(d => d.LastHeartbeat >= lastSeenFrom);
            }

            return devices
                .OrderByDescending(d => d.LastHeartbeat)
                .Select(d => new DeviceOnMap
                {
                    Id = d.ID,
                    ItemId = d.ItemID,
                    Name = d.FriendlyName ?? d.Name,
                    Username = d.CurrentUser,
                    FullName = d.DeviceUser,
                    IpAddress = d.ExternalIp,
                    LastSeen = d.LastHeartbeat,
                    WindowsPlatform = d.OsCaption,
                    IpGeolocationDataId = d.IpGeolocationDataId,
                    Location = db.OrganizationLocations.Where(l => l.Id == d.OrganizationLocationId).Select(l => l.LocationName).FirstOrDefault(),
                    OrgAssetTag = db.AssetManagerAssets.Where(a => a.Id == d.AssetId).Select(a => a.Name).FirstOrDefault(),
                    CompanyAssetTag = db.AssetManagerAssets.Where(a => a.Id == d.AssetId).Select(a => a.QrCodeSerialNumber).FirstOrDefault(),
                    DeviceLastStates = db.DeviceLastStates.Where(s => s.DeviceId == d.ID).OrderByDescending(s => s.Date).Take(1).ToList(),
                    DeviceHardwares = db.DeviceHardwares.Where(h => h.DeviceId == d.ID).OrderByDescending(h => h.Date).ToList(),
                    DevicePlugins = db.DevicePlugins.Where(p => p.DeviceId == d.ID)
                        .Select(p => new DevicePluginsEntity { DeviceId = p.DeviceId, PluginId = p.PluginId, Plugin = p.Plugin }).ToList()
                });
        }

        /// <summary>The address and time zone of each device's stored IP geolocation.</summary>
        private void FillIpGeolocationDetails(DeviceOnMap[] devices)
        {
            var ids = devices.Where(d => d.IpGeolocationDataId.HasValue).Select(d => d.IpGeolocationDataId.Value).Distinct().ToList();
            if (ids.Count == 0)
                return;
            var data = _serverController.Value.GetIpGeolocationDataByIds(ids).ToDictionary(g => g.Id);
            foreach (var device in devices)
            {
                if (device.IpGeolocationDataId.HasValue && data.TryGetValue(device.IpGeolocationDataId.Value, out var geo))
                {
                    device.Address = geo.LocationFullText;
                    device.TimeOffset = geo.LocationTimezone;
                }
            }
        }

        /// <summary>The newest complete hardware reading.</summary>
        private static DeviceHardwaresEntity firstHardwareSuccess(IEnumerable<DeviceHardwaresEntity> hardwares)
            => hardwares?.Where(h => h.Success).OrderByDescending(h => h.Date).FirstOrDefault();

        /// <summary>The device's local time now, in its time zone; null when the zone is unknown.</summary>
        private static DateTime? GetDeviceTime(string timeZone)
        {
            if (string.IsNullOrWhiteSpace(timeZone) || !TimeZoneInfo.TryFindSystemTimeZoneById(timeZone, out var zone))
                return null;
            return TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, zone);
        }

        /// <summary>A device placed from its last state that reported no position: with the geolocation API on, its IP's stored geolocation.</summary>
        private void FillGeoLocation(DeviceMapInfo info, bool geoLocationApiEnabled)
        {
            if (!geoLocationApiEnabled || (info.Latitude.HasValue && info.Longitude.HasValue) || string.IsNullOrWhiteSpace(info.IpAddress))
                return;
            var geo = _serverController.Value.GetIpGeolocationDataFromDb(info.IpAddress.Trim());
            info.Latitude = geo?.LocationLatitude;
            info.Longitude = geo?.LocationLongitude;
        }

        /// <summary>
        /// A device with no last state: with the geolocation API on, the position of its IP (looked up when not stored
        /// recently), kept as the device's last state so the next map reads it from there.
        /// </summary>
        private void persistIfNeedAndComputeGeoLocation(DeviceMapInfo info, bool geoLocationApiEnabled, DeviceOnMap device, EnterpriseServerContext db)
        {
            if (!geoLocationApiEnabled || string.IsNullOrWhiteSpace(device.IpAddress))
                return;
            var geo = _serverController.Value.GetIpGeolocation(device.IpAddress.Trim());
            if (geo?.LocationLatitude == null || geo.LocationLongitude == null)
                return;

            info.Latitude = geo.LocationLatitude;
            info.Longitude = geo.LocationLongitude;
            info.Address ??= geo.LocationFullText;
            db.DeviceLastStates.Add(new DeviceLastStatesEntity
            {
                DeviceId = device.Id,
                Lat = (decimal)geo.LocationLatitude.Value,
                Lon = (decimal)geo.LocationLongitude.Value,
                Date = DateTime.UtcNow
            });
            db.SaveChanges();
        }
    }

    /// <summary>The heat index (felt temperature) of a temperature and relative humidity: the NWS Rothfusz regression, Steadman's simple form below 80 °F.</summary>
    public static class HeatIndex
    {
        public static (double? C, double? F) ComputeHeatIndex(double? temperatureC, double? humidityPercent)
        {
            if (temperatureC == null || humidityPercent == null)
                return (null, null);

            double t = temperatureC.Value * 9 / 5 + 32, rh = humidityPercent.Value;
            var hi = 0.5 * (t + 61 + (t - 68) * 1.2 + rh * 0.094);
            if ((hi + t) / 2 >= 80)
            {
                hi = -42.379 + 2.04901523 * t + 10.14333127 * rh - 0.22475541 * t * rh - 0.00683783 * t * t
                     - 0.05481717 * rh * rh + 0.00122874 * t * t * rh + 0.00085282 * t * rh * rh - 0.00000199 * t * t * rh * rh;
                if (rh < 13 && t >= 80 && t <= 112)
                    hi -= (13 - rh) / 4 * Math.Sqrt((17 - Math.Abs(t - 95)) / 17);
                else if (rh > 85 && t >= 80 && t <= 87)
                    hi += (rh - 85) / 10 * ((87 - t) / 5);
            }
            return (Math.Round((hi - 32) * 5 / 9, 1), Math.Round(hi, 1));
        }
    }

    /// <summary>The dew point of a temperature and relative humidity (Magnus formula, b = 17.62, c = 243.12 °C).</summary>
    public static class DewPoint
    {
        public static (double? C, double? F) ComputeDewPoint(double? temperatureC, double? humidityPercent)
        {
            if (temperatureC == null || humidityPercent is null or <= 0)
                return (null, null);

            const double b = 17.62, c = 243.12;
            var gamma = Math.Log(humidityPercent.Value / 100) + b * temperatureC.Value / (c + temperatureC.Value);
            var dewPointC = c * gamma / (b - gamma);
            return (Math.Round(dewPointC, 1), Math.Round(dewPointC * 9 / 5 + 32, 1));
        }
    }
}
