/*
 * Holds one logical drive's details as strings, each labeled with a DisplayName. Size and free
 * space appear in two units, bytes and gigabytes, as separate fields, and no conversion between
 * them is done here. Three properties use JsonProperty keys whose casing differs from the C# name:
 * DeviceID, FreeSpaceGB and SizeGB.
 */
using Newtonsoft.Json;

namespace TalleRex.CoreEnterpriseServer.Base.WindowsAgent.DevicesReport
{
    public class DeviceReportLogicalDisk
    {
        [System.ComponentModel.DisplayName("Logical disk caption")]
        public string Caption { get; set; }
        
        [System.ComponentModel.DisplayName("Logical disk DeviceId")]
        [JsonProperty("DeviceID")]
        public string DeviceId { get; set; }
        
        [System.ComponentModel.DisplayName("Logical disk file system")]
        public string FileSystem { get; set; }
        
        /// <summary>
        /// Bytes as text; it is neither derived from FreeSpaceGb nor checked against it.
        /// </summary>
        [System.ComponentModel.DisplayName("Logical disk free space B")]
        public string FreeSpaceB { get; set; }
        
        [System.ComponentModel.DisplayName("Logical disk free space GB")]
        [JsonProperty("FreeSpaceGB")]
        public string FreeSpaceGb { get; set; }
        
        [System.ComponentModel.DisplayName("Logical disk name")]
        public string Name { get; set; }
        
        [System.ComponentModel.DisplayName("Logical disk size B")]
        public string SizeB { get; set; }
        
        /// <summary>
        /// Serialized under "SizeGB" instead of the C# property name.
        /// </summary>
        [System.ComponentModel.DisplayName("Logical disk size GB")]
        [JsonProperty("SizeGB")]
        public string SizeGb { get; set; }
        
        [System.ComponentModel.DisplayName("Logical disk volume name")]
        public string VolumeName { get; set; }
        
        [System.ComponentModel.DisplayName("Logical disk volume serial name")]
        public string VolumeSerialNumber { get; set; }
        
        [System.ComponentModel.DisplayName("Logical disk driver type")]
        public string DriveType { get; set; }
    }
}
