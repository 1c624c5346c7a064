/*
 * Sorts devices into lists by their Azure AD and Intune join and compliance state, with plain
 * totals for monitored and excluded devices. Every list starts empty, so callers can add to it
 * without a null check.
 */
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.WindowsAgent;

namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport
{
    public class EMSReportDevicesData
    {
        public EMSReportDevicesData()
        {
            DevicesIntuneNotJoined = new List<DeviceInfo>();
            DevicesIntuneNotCompliant = new List<DeviceInfo>();
            DevicesNotJoinedOfAzureAd = new List<DeviceInfo>();
            // Both counts are set by callers and are not derived from any list, so they need not
            // match the list sizes.
            TotalNumberOfDevicesMonitored = 0;
            NumberOfExcludedDevices = 0;
            DevicesJoinedToAzureAD = new List<DeviceInfo>();
            DevicesJoinedToIntune = new List<DeviceInfo>();
            DevicesCompliantInIntune = new List<DeviceInfo>();
        }

        /// <summary>
        /// The joined and not-joined lists are independent, and nothing here stops one device from
        /// appearing in both.
        /// </summary>
        public List<DeviceInfo> DevicesIntuneNotJoined { get; set; }
        public List<DeviceInfo> DevicesIntuneNotCompliant { get; set; }
        public List<DeviceInfo> DevicesNotJoinedOfAzureAd { get; set; }
        public int TotalNumberOfDevicesMonitored { get; set; }
        public int NumberOfExcludedDevices { get; set; }
        public List<DeviceInfo> DevicesJoinedToAzureAD { get; set; }
        public List<DeviceInfo> DevicesJoinedToIntune { get; set; }
        public List<DeviceInfo> DevicesCompliantInIntune { get; set; }
    }
}
