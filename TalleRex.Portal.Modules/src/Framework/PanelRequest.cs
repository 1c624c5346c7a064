using System;
using System.Web;

namespace TalleRex.Portal
{
    /// <summary>
    /// The ids a portal page is addressed by, read from the request (query string, then form):
    /// Default.aspx?pid=PAGE&amp;mid=MODULE&amp;ctl=CONTROL&amp;ItemID=..&amp;SpaceID=... A missing or malformed number reads as 0.
    /// </summary>
    public static class PanelRequest
    {
        private static HttpRequest Request => HttpContext.Current?.Request;

        public static string GetString(string key)
        {
            var request = Request;
            return request == null ? null : request.QueryString[key] ?? request.Form[key];
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            int result;
            return int.TryParse(GetString(key), out result) ? result : defaultValue;
        }

        public static Guid GetGuid(string key)
        {
            Guid result;
            return Guid.TryParse(GetString(key), out result) ? result : Guid.Empty;
        }

        public static bool GetBool(string key)
        {
            bool result;
            return bool.TryParse(GetString(key), out result) && result;
        }

        public static string GetPID() => GetString("pid");

        public static string Ctl => GetString("ctl");
        public static string Context => GetString("Context");
        public static string Name => GetString("Name");

        public static int ItemID => GetInt("ItemID");
        public static int AccountID => GetInt("AccountID");
        public static int UserID => GetInt("UserID");
        public static int SpaceID => GetInt("SpaceID");
        public static int PackageID => GetInt("PackageID");
        public static int DomainID => GetInt("DomainID");
        public static int ServiceId => GetInt("ServiceID");
        public static int PlanID => GetInt("PlanID");
        public static int PeerID => GetInt("PeerID");
        public static int AddressID => GetInt("AddressID");
        public static int PackageAddressID => GetInt("PackageAddressID");
        public static int StorageVolumeId => GetInt("StorageVolumeId");
        public static int StorageSpaceId => GetInt("StorageSpaceId");
        public static int PeerRoleId => GetInt("PeerRoleId");
        public static int LocationId => GetInt("LocationId");
        public static int CollectionID => GetInt("CollectionID");
        public static int RemoteAdUserId => GetInt("RemoteAdUserId");
        public static int DeviceIdInt => GetInt("DeviceId");
        public static string TaskID => GetString("TaskID");
        public static Guid DynamicDistributionGroupId => GetGuid("DynamicDistributionGroupId");
        public static bool IsExchangeGlobalRule => GetBool("IsExchangeGlobalRule");
    }
}
