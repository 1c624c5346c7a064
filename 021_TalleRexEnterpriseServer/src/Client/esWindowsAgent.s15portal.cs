using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteAd;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The paged remote AD users of a device that the portal's import and selector controls call
    /// (esWindowsAgent/GetRemoteAdUsersPaged, as 023 serves it); esWindowsAgent.6, which holds the
    /// same call, is left out of the build.
    /// </summary>
    public partial class esWindowsAgent : ServiceProxy
    {
        public RemoteAdUsersPaged GetRemoteAdUsersPaged(int deviceId, bool isImported, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool withInfo)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<RemoteAdUsersPaged, object>(EnviromentHelper.GetUri("esWindowsAgent/GetRemoteAdUsersPaged"), new { deviceId = deviceId, isImported = isImported, filterColumn = filterColumn, filterValue = filterValue, sortColumn = sortColumn, startRow = startRow, maximumRows = maximumRows, withInfo = withInfo }));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// The shorter forms the portal's device lists call: the location and setting filters take
        /// the server's own defaults (-1 and none).
        /// </summary>
        public DevicesPaged GetDevicesPaged(int itemId, string filterColumns, string filterValue, string sortColumn, int startRow, int maximumRows, bool deleted, int organizationLocationId = -1)
        {
            return GetDevicesPaged(itemId, filterColumns, filterValue, sortColumn, startRow, maximumRows, deleted, organizationLocationId, null);
        }
    }
}
