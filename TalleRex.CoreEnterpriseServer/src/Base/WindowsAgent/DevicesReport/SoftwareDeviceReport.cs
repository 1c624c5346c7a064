/*
 * Pairs one application with a device name and user text. The constructor creates App, so a fresh
 * instance never has it null.
 */
using TalleRex.CoreEnterpriseServer.Base.Common;

namespace TalleRex.CoreEnterpriseServer.Base.WindowsAgent.DevicesReport
{
    public class SoftwareDeviceReport
    {
        public SoftwareDeviceReport()
        {
            this.App = new DeviceReportSoftwareApp();
        }

        public string DeviceName { get; set; }
        public string Users { get; set; }

        public DeviceReportSoftwareApp App { get; set; }
    }
}
