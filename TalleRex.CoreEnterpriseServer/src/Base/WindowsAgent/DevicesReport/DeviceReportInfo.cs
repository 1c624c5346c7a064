/*
 * Wraps the system details under the JSON key "SystemInfo" and creates them in the constructor, so
 * a fresh instance has them non-null.
 */
using Newtonsoft.Json;

namespace TalleRex.CoreEnterpriseServer.Base.WindowsAgent.DevicesReport
{
    public class DeviceReportInfo
    {
        public DeviceReportInfo()
        {
            this.SystemInfo = new DeviceReportSystemInfo();
        }

        [JsonProperty("SystemInfo")]
        public DeviceReportSystemInfo SystemInfo { get; set; }
    }
}
