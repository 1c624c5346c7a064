/*
 * Supplies paged device and remote AD user lists from the Windows agent service, plus static
 * helpers that read version and driver details from a device's JSON info string. Each paged method
 * keeps the last page result in a field, and its count method reads that field, so a count must
 * follow the list call on the same instance. The static helpers return null for an empty info
 * string, except GetUnsignedDrivers, which passes its input straight to DeviceInfoHelper.
 */
using System;
using System.Data;
using System.Linq;
using ES = TalleRex.Portal.ExchangeServer;
using TalleRex.EnterpriseServer;
using System.Web.Script.Serialization;
using TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteAd;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Providers.WinAgent.Infos;


namespace TalleRex.Portal
{
    public class WindowsAgentHelper
    {
        /// <summary>
        /// Result of the last GetDevicesPaged call; GetDevicesPagedCount reads its Count.
        /// </summary>
        DevicesPaged devices;
        /// <summary>
        /// Result of the last GetRemoteAdUsersPaged call; may be null if the service returns none.
        /// </summary>
        RemoteAdUsersPaged remoteAdUsersPaged;

        public DeviceInfo[] GetDevicesPaged(int itemId, string filterColumn,
            string filterValue, string sortColumn, int maximumRows, int startRowIndex, bool deleted)
        {
            // A "DevicesSort" session value, when present, overrides the sortColumn argument.
            var sortColumnValue = (string)(System.Web.HttpContext.Current.Session["DevicesSort"] ?? sortColumn);
            devices = ES.Services.WindowsAgent.GetDevicesPaged(itemId, filterColumn, filterValue, sortColumnValue, startRowIndex, maximumRows, deleted);
            return devices.Items.ToArray();
        }

        public int GetDevicesPagedCount(int itemId, string filterColumn, string filterValue, bool deleted)
        {
            // Ignores its arguments and returns the total from the last GetDevicesPaged call;
            // called before any list call it throws, because the field is still null.
            return devices.Count;
        }

        public RemoteAdUser[] GetRemoteAdUsersPaged(int deviceId, bool isImported, string filterColumn,
            string filterValue, string sortColumn, int maximumRows, int startRowIndex)
        {
            // The final argument is always true, whatever the caller's filters.
            remoteAdUsersPaged = ES.Services.WindowsAgent.GetRemoteAdUsersPaged(
                 deviceId,
                 isImported,
                 filterColumn,
                 filterValue,
                 sortColumn,
                 startRowIndex,
                 maximumRows,
                 true);
            return remoteAdUsersPaged?.Items;
        }

        public int GetRemoteAdUsersPagedCount(int deviceId, bool isImported, string filterColumn, string filterValue)
        {
            // Returns 0 when no result is stored.
            return remoteAdUsersPaged?.Count ?? 0;
        }

        public static string GetAgentVersion(string deviceInfo)
        {
            if (string.IsNullOrEmpty(deviceInfo))
            {
                return null;
            }
            // Null is returned unless SystemInfo.Software exists and is non-empty.
            var json = TalleRex.EnterpriseServer.Base.Common.JsonHelper.DeserializeExcludingNulls(deviceInfo);
            if (json["SystemInfo"] == null ||
                json["SystemInfo"]["Software"] == null ||
                string.IsNullOrEmpty(json["SystemInfo"]["Software"].ToString()))
            {
                return null;
            }

            var serializerObject = new JavaScriptSerializer();
            var software = serializerObject.Deserialize<DeviceInfo_Software>(json["SystemInfo"]["Software"].ToString());
            // Only entries named exactly "TalleRex Desktop Agent" or "TalleRex Autopilot" count.
            var apps = software.Apps.Where(it => it.Name == "TalleRex Desktop Agent" || it.Name == "TalleRex Autopilot").ToArray();
            if (apps.Length == 0)
            {
                return null;
            }

            // Versions are ordered by System.Version, so "2.10.0" beats "2.9.1"; a string with no
            // minor part, such as "2", makes the Version constructor throw. Entries with empty
            // versions are skipped, giving null when none remain.
            return apps.Where(a => !string.IsNullOrEmpty(a.Version)).OrderBy(o => new Version(o.Version)).LastOrDefault()?.Version;
        }

        public static string GetAppVersion(string deviceInfo, string appname)
        {
            if (string.IsNullOrEmpty(deviceInfo))
            {
                return null;
            }

            var deviceInfoHelper = new DeviceInfoHelper(deviceInfo);
            deviceInfoHelper.DeserializeDeviceInfo(deviceInfo);

            return deviceInfoHelper.GetAppVersion(appname);
        }

        public static string GetOfficeVersion(string deviceInfo)
        {
            if (string.IsNullOrEmpty(deviceInfo))
            {
                return null;
            }

            var deviceInfoHelper = new DeviceInfoHelper(deviceInfo);
            deviceInfoHelper.DeserializeDeviceInfo(deviceInfo);

            var officeVersion365 = deviceInfoHelper.GetAppVersion("Microsoft Office 365");
            // Any non-empty "Microsoft Office 365" version gives the fixed text "Office 365";
            // otherwise the helper's older Office caption is returned.
            return string.IsNullOrEmpty(officeVersion365) ? deviceInfoHelper.GetOldOfficeCaption() : "Office 365";
        }

        public static string GetUnsignedDrivers(string deviceInfo)
        {
            // Unlike the other helpers, there is no empty-string check here; the info string goes
            // straight to DeviceInfoHelper.
            var deviceInfoHelper = new DeviceInfoHelper(deviceInfo);
            deviceInfoHelper.DeserializeDeviceInfo(deviceInfo);

            return deviceInfoHelper.GetUnsignedDrivers();
        }
    }
}
