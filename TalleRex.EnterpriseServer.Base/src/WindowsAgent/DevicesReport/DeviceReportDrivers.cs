/*
 * Wraps the driver array under the JSON key Drivers. Unlike the list wrappers, it starts null
 * because nothing allocates it.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesReport
{
    public class DeviceReportDrivers
    {
        [DisplayName("Drivers")]
        [JsonProperty("Drivers")]
        public DeviceReportDriver[] Drivers { get; set; }
    }
}
