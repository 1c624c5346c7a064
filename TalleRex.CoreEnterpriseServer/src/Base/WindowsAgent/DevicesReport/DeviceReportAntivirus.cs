/*
 * Carries a device's antivirus status and manufacturer as text, each tagged with a DisplayName
 * label.
 */
namespace TalleRex.CoreEnterpriseServer.Base.WindowsAgent.DevicesReport
{
    public class DeviceReportAntivirus
    {
        [System.ComponentModel.DisplayName("AV status")]
        public string Status { get; set; }

        [System.ComponentModel.DisplayName("AV manufacturer")]
        public string Manufacturer { get; set; }
    }
}
