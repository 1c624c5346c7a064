/*
 * Holds the TPM state for one device. The four flags are nullable bools, so null keeps unknown
 * apart from false, while the manufacturer details stay as strings.
 */
using System.ComponentModel;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesReport
{
    public class DeviceReportTpm
    {
        [DisplayName("TPM Present")]
        public bool? TpmPresent { get; set; }

        [DisplayName("TPM Ready")]
        public bool? TpmReady { get; set; }

        [DisplayName("TPM Enabled")]
        public bool? TpmEnabled { get; set; }

        [DisplayName("TPM Activated")]
        public bool? TpmActivated { get; set; }

        [DisplayName("TPM Manufacturer ID")]
        public string ManufacturerIdTxt { get; set; }

        [DisplayName("TPM Manufacturer Version")]
        public string ManufacturerVersion { get; set; }

        /// <summary>
        /// Kept separate from ManufacturerVersion; both are unparsed text.
        /// </summary>
        [DisplayName("TPM Manufacturer Version Full")]
        public string ManufacturerVersionFull20 { get; set; }
    }
}
