/*
 * Holds one physical disk's caption and its health status, which the label calls the SMART status.
 */
namespace TalleRex.CoreEnterpriseServer.Base.WindowsAgent.DevicesReport
{
    public class DeviceReportPhysicalDisk
    {
        [System.ComponentModel.DisplayName("Disk Caption")]
        public string Caption { get; set; }

        [System.ComponentModel.DisplayName("Disk SMART Status")]
        public string Status { get; set; }
    }
}
