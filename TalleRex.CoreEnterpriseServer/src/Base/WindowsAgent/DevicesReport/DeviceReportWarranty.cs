/*
 * Holds the warranty end date as unparsed text with a DisplayName label.
 */
namespace TalleRex.CoreEnterpriseServer.Base.WindowsAgent.DevicesReport
{
    public class DeviceReportWarranty
    {
        [System.ComponentModel.DisplayName("Warranty EndDate")]
        public string EndDate { get; set; }
    }
}
