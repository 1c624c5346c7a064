/*
 * Holds the board's identity, status and serial number as plain strings for one device, each with
 * a DisplayName label. Nothing here checks or parses them.
 */
using System.ComponentModel;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesReport
{
    public class DeviceReportMotherBoard
    {
        [DisplayName("MotherBoard name")]
        public string Name { get; set; }

        [DisplayName("MotherBoard caption")]
        public string Caption { get; set; }

        [DisplayName("MotherBoard description")]
        public string Description { get; set; }

        [DisplayName("MotherBoard manufacturer")]
        public string Manufacturer { get; set; }

        [DisplayName("MotherBoard product")]
        public string Product { get; set; }

        [DisplayName("MotherBoard status")]
        public string Status { get; set; }

        [DisplayName("MotherBoard version")]
        public string Version { get; set; }

        /// <summary>
        /// SerialNumber is kept as text, so leading zeros and letters survive unchanged.
        /// </summary>
        [DisplayName("MotherBoard serial number")]
        public string SerialNumber { get; set; }
    }
}
