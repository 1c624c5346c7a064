/*
 * One installed application's name and version text, as reported.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesReport
{
    public class DeviceReportSoftwareApp
    {
        public string Name { get; set; }
        public string Version { get; set; }
    }
}
