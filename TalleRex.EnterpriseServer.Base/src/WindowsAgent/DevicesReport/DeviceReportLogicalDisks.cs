/*
 * Wraps the logical drive list. The constructor creates it empty, so callers can add disks without
 * a null check.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesReport
{
    public class DeviceReportLogicalDisks
    {
        public DeviceReportLogicalDisks()
        {
            Disks = new List<DeviceReportLogicalDisk>();
        }

        [DisplayName("Logical disks")]
        public List<DeviceReportLogicalDisk> Disks { get; set; }
    }
}
