/*
 * Holds the processor details of one device as plain strings, each labelled through DisplayName.
 * Counts and clock speed stay text, so they are kept exactly as received and are never parsed or
 * range-checked here.
 */
using System.ComponentModel;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesReport
{
    public class DeviceReportCpu
    {

        [DisplayName("CPU caption")]
        public string Caption { get; set; }

        [DisplayName("CPU name")]
        public string Name { get; set; }

        [DisplayName("CPU number of cores")]
        public string NumberOfCores { get; set; }

        [DisplayName("CPU revision")]
        public string Revision { get; set; }

        [DisplayName("CPU status")]
        public string Status { get; set; }

        [DisplayName("CPU family")]
        public string Family { get; set; }

        [DisplayName("CPU max clock speed")]
        public string MaxClockSpeed { get; set; }
    }
}
