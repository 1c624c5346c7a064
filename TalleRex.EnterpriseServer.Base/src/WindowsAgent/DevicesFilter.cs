using System;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceHealth;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    /// <summary>
    /// Which devices a device grid, its facets and its status counts cover, as TalleRex.EnterpriseServer.Code's WindowsAgentController
    /// reads it (CheckDevicesFilterAccess, GetDevicesFilteredQuery, GetDeviceFacets, the update and DEX dashboards).
    /// </summary>
    [Serializable]
    public class DevicesFilter
    {
        public int? OrgItemId { get; set; }
        public int[] OrgItemIds { get; set; }
        public int? UserId { get; set; }
        public int? SettingId { get; set; }
        public bool? Deleted { get; set; }
        public string FilterColumn { get; set; }
        public string FilterValue { get; set; }
        public DeviceFilterStatus FilterStatus { get; set; }
        public DevicePropertyFilterModel PropertyFilter { get; set; }
        public DeviceAdvancedCriteria Criteria { get; set; }
        public DexBand? FilterBand { get; set; }
        public DexBand[] FilterBands { get; set; }
        public bool FilterNoScore { get; set; }
        public bool UseFilterLastSeenDate { get; set; }
        /// <summary>Online or offline devices only (the map of devices); All takes both.</summary>
        public DeviceOnlineStatusFilter FilterOnlineStatus { get; set; }

        /// <summary>A shallow copy, so the facet counts can change the copy's filter and leave the caller's as it was.</summary>
        public DevicesFilter Clone() => (DevicesFilter)MemberwiseClone();
    }

    /// <summary>Which devices the map shows by their last heartbeat: all, only the online or only the offline ones.</summary>
    public enum DeviceOnlineStatusFilter
    {
        All = 0,
        Online = 1,
        Offline = 2
    }

    /// <summary>The device filter with its sort ("Column [asc|desc]") and zero-based page.</summary>
    [Serializable]
    public class DevicesFilterPaged : DevicesFilter
    {
        public string OrderBy { get; set; }
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
        public bool WithInfo { get; set; }

        // The map view's filter (GetDeviceGEOLocationMap).
        public DeviceType? DeviceType { get; set; }
        public DeviceType RMMProvider { get; set; }
        public int? ItemID { get; set; }
        public string GroupCommaSeparated { get; set; }
        public bool? DeviceStateOnline { get; set; }
        public string MonitoredStateOnline { get; set; }
        public bool? DeviceStateMaintenance { get; set; }
        public string HostnameMatch { get; set; }
        /// <summary>Milliseconds added to now that a device's last login must be before.</summary>
        public long? LastLoginLess { get; set; }
        /// <summary>Milliseconds added to now that a device's last login must be at or after.</summary>
        public long? LastLoginGreater { get; set; }
        public double? LocationLatitude { get; set; }
        public double? LocationLongitude { get; set; }
        public double? MaxDistanceMeters { get; set; }
    }

    /// <summary>The device property that a grid's search box looks in.</summary>
    [Serializable]
    public class DevicePropertyFilterModel
    {
        public DevicePropertyFilter Value { get; set; }
        // The property value the filter matches (WindowsAgentController's property filter compares the column with it).
        public string Name { get; set; }
    }
}
