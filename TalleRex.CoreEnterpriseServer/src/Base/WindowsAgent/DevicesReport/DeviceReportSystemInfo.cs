/*
 * Groups each category of system detail collected for a device under the JSON keys set by
 * JsonProperty. Most keys match the property name, but OperatingSystem maps to "OS". The
 * constructor creates every section, so a fresh instance has no null parts. Drivers, Firewall,
 * Updates, WsusServer and AntiVirusStatus carry ReportIgnore, which sets them apart from the
 * untagged sections.
 */
using TalleRex.CoreEnterpriseServer.Base.Common;
using Newtonsoft.Json;

namespace TalleRex.CoreEnterpriseServer.Base.WindowsAgent.DevicesReport
{
    public class DeviceReportSystemInfo
    {
        /// <summary>
        /// Creates all sixteen sections; a section left out here stays null until deserialization
        /// or a caller sets it.
        /// </summary>
        public DeviceReportSystemInfo()
        {
            this.OperatingSystem = new DeviceReportOperatingSystem();
            this.Cpu = new DeviceReportCpu();
            this.Bios = new DeviceReportBios();
            this.MotherBoard = new DeviceReportMotherBoard();
            this.Monitor = new DeviceReportMonitor();
            this.System = new DeviceReportSystemSetting();
            this.DisksPhysical = new DeviceReportPhysicalDisks();
            this.DisksLogical = new DeviceReportLogicalDisks();
            this.Software = new DeviceReportSoftware();
            this.Warranty = new DeviceReportWarranty();
            this.Drivers = new DeviceReportDrivers();
            this.Firewall = new DeviceReportFirewall();
            this.Updates = new DeviceReportUpdates();
            this.Ip = new DeviceReportIpAddress();
            this.WsusServer = new DeviceReportWsusServer();
            this.Antivirus = new DeviceReportAntivirus();
        }

        [JsonProperty("OS")]
        public DeviceReportOperatingSystem OperatingSystem { get; set; }

        [JsonProperty("Cpu")]
        public DeviceReportCpu Cpu { get; set; }

        [JsonProperty("Bios")]
        public DeviceReportBios Bios { get; set; }

        [JsonProperty("MotherBoard")]
        public DeviceReportMotherBoard MotherBoard { get; set; }

        [JsonProperty("Monitor")]
        public DeviceReportMonitor Monitor { get; set; }

        [JsonProperty("System")]
        public DeviceReportSystemSetting System { get; set; }

        [JsonProperty("DisksPhysical")]
        public DeviceReportPhysicalDisks DisksPhysical { get; set; }

        [JsonProperty("DisksLogical")]
        public DeviceReportLogicalDisks DisksLogical { get; set; }

        [JsonProperty("Software")]
        public DeviceReportSoftware Software { get; set; }

        [JsonProperty("Warranty")]
        public DeviceReportWarranty Warranty { get; set; }

        [JsonProperty("Drivers")]
        [ReportIgnore]
        public DeviceReportDrivers Drivers { get; set; }

        [JsonProperty("Firewall")]
        [ReportIgnore]
        public DeviceReportFirewall Firewall { get; set; }

        [JsonProperty("Updates")]
        [ReportIgnore]
        public DeviceReportUpdates Updates { get; set; }

        [JsonProperty("Ip")]
        public DeviceReportIpAddress Ip { get; set; }

        [JsonProperty("WsusServer")]
        [ReportIgnore]
        public DeviceReportWsusServer WsusServer { get; set; }
      
        [JsonProperty("Antivirus")]
        public DeviceReportAntivirus Antivirus { get; set; }

        /// <summary>
        /// A shortcut to Antivirus.Status with no JsonProperty of its own; reading it returns null
        /// when Antivirus is null.
        /// </summary>
        [ReportIgnore]
        public string AntiVirusStatus
        {
            get => this.Antivirus?.Status;
            // Setting it replaces Antivirus with a new object instead of changing the old one,
            // carrying the old Manufacturer over. For example, {Status "Off", Manufacturer "X"}
            // set to "On" becomes {"On", "X"}; if Antivirus was null, Manufacturer becomes null.
            set => this.Antivirus = new DeviceReportAntivirus {Status = value, Manufacturer = this.Antivirus?.Manufacturer};
        }
    }
}
