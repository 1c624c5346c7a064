/*
 * Holds the list of physical disks. The constructor starts it empty rather than null, so callers
 * can add to it or enumerate it at once.
 */
using System.Collections.Generic;

namespace TalleRex.CoreEnterpriseServer.Base.WindowsAgent.DevicesReport
{
    public class DeviceReportPhysicalDisks
    {
        public DeviceReportPhysicalDisks()
        {
            this.Disks = new List<DeviceReportPhysicalDisk>();
        }

        [System.ComponentModel.DisplayName("Physical disks")]
        public List<DeviceReportPhysicalDisk> Disks { get; set; }
    }
}
