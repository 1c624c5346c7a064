/*
 * Holds the motherboard's identity, maker and status fields of a device report as
 * DisplayName-labeled strings, with no logic of its own.
 */
namespace TalleRex.CoreEnterpriseServer.Base.WindowsAgent.DevicesReport
{
    public class DeviceReportMotherBoard
    {
        [System.ComponentModel.DisplayName("MotherBoard name")]
        public string Name { get; set; }

        [System.ComponentModel.DisplayName("MotherBoard caption")]
        public string Caption { get; set; }

        [System.ComponentModel.DisplayName("MotherBoard description")]
        public string Description { get; set; }

        [System.ComponentModel.DisplayName("MotherBoard manufacturer")]
        public string Manufacturer { get; set; }
        
        [System.ComponentModel.DisplayName("MotherBoard product")]
        public string Product { get; set; }

        /// <summary>
        /// Status is free text; nothing here checks which values it may take.
        /// </summary>
        [System.ComponentModel.DisplayName("MotherBoard status")]
        public string Status { get; set; }

        [System.ComponentModel.DisplayName("MotherBoard version")]
        public string Version { get; set; }

        /// <summary>
        /// Unlike the BIOS serial number, this one carries no ExcelColumnDataType tag.
        /// </summary>
        [System.ComponentModel.DisplayName("MotherBoard serial number")]
        public string SerialNumber { get; set; }
    }
}
