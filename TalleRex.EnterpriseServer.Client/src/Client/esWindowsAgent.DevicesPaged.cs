using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteAd;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The shorter device-list forms of the portal (the paged remote AD users are esWindowsAgent.DrivesAndRemoteAdUsers's).
    /// </summary>
    public partial class esWindowsAgent : ServiceProxy
    {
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
