/*
 * Wraps the array of drivers reported for a device, each with a signed flag and a device name. The
 * JsonProperty names bind each property to a key of the same name in Newtonsoft.Json data.
 */
using Newtonsoft.Json;

namespace TalleRex.CoreEnterpriseServer.Base.WindowsAgent.DevicesReport
{
    public class DeviceReportDrivers
    {
        [JsonProperty("Drivers")]
        [System.ComponentModel.DisplayName("Drivers")]
        public DeviceReportDriver[] Drivers { get; set; }
    }

    public class DeviceReportDriver
    {
        [JsonProperty("IsSigned")]
        [System.ComponentModel.DisplayName("Signed")]
        public bool IsSigned { get; set; }

        [JsonProperty("DeviceName")]
        [System.ComponentModel.DisplayName("Name")]
        public string DeviceName { get; set; }
    }
}
