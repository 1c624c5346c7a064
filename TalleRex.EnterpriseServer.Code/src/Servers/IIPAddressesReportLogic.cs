/*
 * Declares IP address reporting for organizations and servers: Excel reports returned as byte
 * arrays, location report data that one call builds and another turns into Excel, and
 * per-organization upkeep of unallocated addresses and geolocation data.
 */
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.EnterpriseServer.Code.Servers;


namespace TalleRex.EnterpriseServer.Code.Servers
{
    public interface IIPAddressesReportLogic
    {
        byte[] GenerateLocationsIPAddressesReportExcel(int itemId);

        byte[] GenerateIPAddressesReportExcel(int serverId);

        byte[] GenerateSystemIPAddressesReportExcel(int serverId);

        List<LocationsIPAddressesReportItem> GetLocationsIPAddressesSchedulerTaskReportData(
            int organizationId,
            bool geolocationApiEnabled,
            bool includeAllIPAddresses);

        /// <summary>
        /// Overload without the geolocation flag; the other parameters match the one above.
        /// </summary>
        List<LocationsIPAddressesReportItem> GetLocationsIPAddressesSchedulerTaskReportData(
            int organizationId,
            bool includeAllIPAddresses);

        byte[] GenerateLocationsIPAddressesShedulerTaskReportExcel(
            List<LocationsIPAddressesReportItem> reportData);
        /// <summary>
        /// IPs not associated with a device are included unless false is passed.
        /// </summary>
        List<LocationsIPAddressesDeviceInfo> GetDevicesReportItemInfo(int orgId, bool includeNotAssociatedDeviceIps = true);
        List<LocationsIPAddressesReportItem> GetLocationsIPAddressesReportItemsForOrganization(
            Organization org,
            bool geolocationApiEnabled,
            bool includeAllIPAddresses = false,
            string customerUsename = "");

        UnallocatedIPAddressesLastSeenResult UpdateLastSeenForUnallocatedIPAddresses(int orgId);
        void RefreshAllIpsGeolocationData(int orgId, int numberOfDaysBetweenIpGeolocationDataRefresh);
        /// <summary>
        /// The set of associated external IPs is optional and defaults to null.
        /// </summary>
        void CleanupUnallocatedIps(int orgId, int daysToKeepUnallocatedIPs, ISet<string> associatedExternalIPs = null);
    }
}
