/*
 * Declares IP address reports returned as Excel bytes, a device IP list per organization, and a
 * last-seen update for unallocated addresses.
 */
using System.Collections.Generic;
using TalleRex.CoreEnterpriseServer.Base.Servers;

namespace TalleRex.CoreEnterpriseServer.Code.Servers
{
    public interface IIPAddressesReportLogic
    {
        byte[] GenerateLocationsIPAddressesReportExcel(int itemId);
        byte[] GenerateIPAddressesReportExcel(int serverId);
        byte[] GenerateLocationsIPAddressesShedulerTaskReportExcel(bool includeAllIPAddresses);
        /// <summary>
        /// includeNotAssociatedDeviceIps defaults to true when omitted.
        /// </summary>
        List<LocationsIPAddressesDeviceInfo> GetDevicesReportItemInfo(int orgId, bool includeNotAssociatedDeviceIps = true);
        void UpdateLastSeenForUnallocatedIPAddresses(int orgId);
    }
}
