/*
 * Pairs one physical disk's caption with the status text labelled as its SMART status.
 */
using System.ComponentModel;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesReport
{
    public class DeviceReportPhysicalDisk
    {
        [DisplayName("Disk Caption")]
        public string Caption { get; set; }
        [DisplayName("Disk SMART Status")]
        public string Status { get; set; }
    }
}
