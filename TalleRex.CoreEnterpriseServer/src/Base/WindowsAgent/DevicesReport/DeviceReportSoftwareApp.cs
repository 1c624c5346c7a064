/*
 * One installed application, given by its name and its version text.
 */
namespace TalleRex.CoreEnterpriseServer.Base.WindowsAgent.DevicesReport
{
    public class DeviceReportSoftwareApp
    {
        public string Name { get; set; }

        public string Version { get; set; }
    }
}
