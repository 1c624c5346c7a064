/*
 * Holds the warranty end date as a string, so no date parsing happens here.
 */
using System.ComponentModel;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesReport
{
    public class DeviceReportWarranty
    {
        [DisplayName("Warranty EndDate")]
        public string EndDate { get; set; }
    }
}
