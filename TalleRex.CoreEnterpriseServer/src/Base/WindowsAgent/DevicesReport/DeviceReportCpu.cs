/*
 * Holds a device's processor details for the report as DisplayName-labeled strings. Numeric values
 * such as core count and maximum clock speed stay text and are not parsed here.
 */
namespace TalleRex.CoreEnterpriseServer.Base.WindowsAgent.DevicesReport
{
    public class DeviceReportCpu
    {
        [System.ComponentModel.DisplayName("CPU caption")]
        public string Caption { get; set; }

        [System.ComponentModel.DisplayName("CPU name")]
        public string Name { get; set; }

        /// <summary>
        /// A count kept as text; no parsing or range check is done on it.
        /// </summary>
        [System.ComponentModel.DisplayName("CPU number of cores")]
        public string NumberOfCores { get; set; }

        [System.ComponentModel.DisplayName("CPU revision")]
        public string Revision { get; set; }

        [System.ComponentModel.DisplayName("CPU status")]
        public string Status { get; set; }

        [System.ComponentModel.DisplayName("CPU family")]
        public string Family { get; set; }
        
        [System.ComponentModel.DisplayName("CPU max clock speed")]
        public string MaxClockSpeed { get; set; }
    }
}
