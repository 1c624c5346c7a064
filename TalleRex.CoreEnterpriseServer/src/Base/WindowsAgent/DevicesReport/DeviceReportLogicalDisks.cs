/*
 * Holds the list of logical drives. The constructor starts it empty rather than null, so callers
 * can add to it or enumerate it at once.
 */
using System.Collections.Generic;

namespace TalleRex.CoreEnterpriseServer.Base.WindowsAgent.DevicesReport
{
    public class DeviceReportLogicalDisks
    {
        public DeviceReportLogicalDisks()
        {
            this.Disks = new List<DeviceReportLogicalDisk>();
        }

        [System.ComponentModel.DisplayName("Logical disks")]
        public List<DeviceReportLogicalDisk> Disks { get; set; }
    }
}
