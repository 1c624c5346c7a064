/*
 * Describes one driver by name and signed flag. JsonProperty pins both JSON keys, and IsSigned
 * reads as false when the key is absent.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesReport
{
    public class DeviceReportDriver
    {
        [DisplayName("Signed")]
        [JsonProperty("IsSigned")]
        public bool IsSigned { get; set; }

        [DisplayName("Name")]
        [JsonProperty("DeviceName")]
        public string DeviceName { get; set; }
    }
}
