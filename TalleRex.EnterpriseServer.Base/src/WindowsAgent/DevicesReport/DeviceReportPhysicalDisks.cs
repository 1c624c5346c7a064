/*
 * Wraps the physical disk list, which the constructor creates empty so disks can be added without
 * a null check.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesReport
{
    public class DeviceReportPhysicalDisks
    {
        public DeviceReportPhysicalDisks()
        {
            Disks = new List<DeviceReportPhysicalDisk>();
        }

        [DisplayName("Physical disks")]
        public List<DeviceReportPhysicalDisk> Disks { get; set; }
    }
}
