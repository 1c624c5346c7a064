/*
 * Describes the installed Windows system, including its version, activation state and
 * architecture, as strings with DisplayName labels.
 */
using System.ComponentModel;
using TalleRex.EnterpriseServer.Base.Common;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesReport
{
    public class DeviceReportOperatingSystem
    {
        [DisplayName("OS caption")]
        public string Caption { get; set; }

        [DisplayName("OS machine name")]
        public string MachineName { get; set; }

        [DisplayName("OS display version")]
        public string DisplayVersion { get; set; }

        /// <summary>
        /// BuildNumber is the only member tagged ExcelColumnDataType, with the value str. Because
        /// it is a string, a build such as 22631 keeps its exact text rather than becoming a
        /// number.
        /// </summary>
        [DisplayName("OS build number")]
        [ExcelColumnDataType("str")]
        public string BuildNumber { get; set; }

        [DisplayName("Windows activation status")]
        public string WindowsActivationStatus { get; set; }

        [DisplayName("OS architecture")]
        public string Architecture { get; set; }

        [DisplayName("OS windows directory")]
        public string WindowsDirectory { get; set; }

        [DisplayName("OS serial number")]
        public string SerialNumber { get; set; }
    }
}
