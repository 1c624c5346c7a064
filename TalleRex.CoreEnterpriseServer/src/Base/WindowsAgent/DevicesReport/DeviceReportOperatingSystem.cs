/*
 * Holds a device's operating system details as DisplayName-labeled strings.
 */
namespace TalleRex.CoreEnterpriseServer.Base.WindowsAgent.DevicesReport
{
    public class DeviceReportOperatingSystem
    {
        /// <summary>
        /// Empty constructor; every property stays null until it is assigned.
        /// </summary>
        public DeviceReportOperatingSystem()
        {
        }

        [System.ComponentModel.DisplayName("OS caption")]
        public string Caption { get; set; }

        [System.ComponentModel.DisplayName("OS machine name")]
        public string MachineName { get; set; }

        [System.ComponentModel.DisplayName("OS build number")]
        public string BuildNumber { get; set; }

        /// <summary>
        /// Architecture is kept as reported text; no enum or fixed set of values applies.
        /// </summary>
        [System.ComponentModel.DisplayName("OS architecture")]
        public string Architecture { get; set; }

        [System.ComponentModel.DisplayName("OS windows directory")]
        public string WindowsDirectory { get; set; }

        [System.ComponentModel.DisplayName("OS version")]
        public string Version { get; set; }
        
        /// <summary>
        /// Plain string with no ExcelColumnDataType tag.
        /// </summary>
        [System.ComponentModel.DisplayName("OS serial number")]
        public string SerialNumber { get; set; }
    }
}
