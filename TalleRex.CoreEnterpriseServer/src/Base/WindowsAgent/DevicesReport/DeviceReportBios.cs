/*
 * Holds the BIOS fields of a device report as strings, each labeled with a DisplayName.
 * SerialNumber also carries an ExcelColumnDataType tag.
 */
using TalleRex.CoreEnterpriseServer.Base.Common;
using DocumentFormat.OpenXml.Spreadsheet;

namespace TalleRex.CoreEnterpriseServer.Base.WindowsAgent.DevicesReport
{
    public class DeviceReportBios
    {
        [System.ComponentModel.DisplayName("BIOS name")]
        public string Name { get; set; }

        [System.ComponentModel.DisplayName("BIOS caption")]
        public string Caption { get; set; }

        [System.ComponentModel.DisplayName("BIOS description")]
        public string Description { get; set; }

        [System.ComponentModel.DisplayName("BIOS install date")]
        public string InstallDate { get; set; }

        [System.ComponentModel.DisplayName("BIOS release date")]
        public string ReleaseDate { get; set; }

        [System.ComponentModel.DisplayName("BIOS manufacturer")]
        public string Manufacturer { get; set; }
        
        /// <summary>
        /// This is the only property here with ExcelColumnDataType; the OpenXml Spreadsheet using
        /// exists for its CellValues.String argument, which names a text cell type.
        /// </summary>
        [System.ComponentModel.DisplayName("BIOS serial number")]
        [ExcelColumnDataType(CellValues.String)]
        public string SerialNumber { get; set; }
        
        [System.ComponentModel.DisplayName("BIOS version")]
        public string Version { get; set; }
        
        [System.ComponentModel.DisplayName("BIOS build number")]
        public string BuildNumber { get; set; }

        /// <summary>
        /// Kept apart from Version above, and each of the two has its own label.
        /// </summary>
        [System.ComponentModel.DisplayName("BIOS BIOS Version")]
        public string BiosVersion { get; set; }
    }
}
