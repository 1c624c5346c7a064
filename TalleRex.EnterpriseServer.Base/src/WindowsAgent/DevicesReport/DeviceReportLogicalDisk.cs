/*
 * Describes one logical drive. Every size and type value is a string, and sizes come twice, in
 * bytes and in gigabytes, with nothing here keeping the two consistent.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesReport
{
    public class DeviceReportLogicalDisk
    {

        [DisplayName("Logical disk caption")]
        public string Caption { get; set; }

        /// <summary>
        /// JsonProperty maps the JSON key DeviceID, with a capital ID, onto DeviceId; the same
        /// pattern renames FreeSpaceGB and SizeGB below.
        /// </summary>
        [DisplayName("Logical disk DeviceId")]
        [JsonProperty("DeviceID")]
        public string DeviceId { get; set; }

        [DisplayName("Logical disk file system")]
        public string FileSystem { get; set; }

        [DisplayName("Logical disk free space B")]
        public string FreeSpaceB { get; set; }

        [DisplayName("Logical disk free space GB")]
        [JsonProperty("FreeSpaceGB")]
        public string FreeSpaceGb { get; set; }

        [DisplayName("Logical disk name")]
        public string Name { get; set; }

        [DisplayName("Logical disk size B")]
        public string SizeB { get; set; }

        [DisplayName("Logical disk size GB")]
        [JsonProperty("SizeGB")]
        public string SizeGb { get; set; }

        [DisplayName("Logical disk volume name")]
        public string VolumeName { get; set; }

        [DisplayName("Logical disk volume serial name")]
        public string VolumeSerialNumber { get; set; }

        [DisplayName("Logical disk driver type")]
        public string DriveType { get; set; }

        /// <summary>
        /// The only non-string member is a plain bool, so a missing JSON value reads as false
        /// rather than unknown.
        /// </summary>
        [DisplayName("Logical disk BitLocker enabled")]
        [JsonProperty("IsBitlockerEnabled")]
        public bool IsBitlockerEnabled { get; set; }
    }
}
