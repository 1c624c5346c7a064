/*
 * Aggregates every report section for one device, from hardware and operating system to software,
 * updates, security and the DEX score, under fixed JSON keys. The constructor gives each section a
 * fresh empty object, so code reading a newly built report never meets a null section.
 * AntiVirusStatus gives flat-string access to the nested antivirus status.
 */
using TalleRex.EnterpriseServer.Base.Common;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesReport
{
    public class DeviceReportSystemInfo
    {
        /// <summary>
        /// Creates all nineteen section objects, matching the nineteen JsonProperty members. A
        /// section added later needs a line here too, or that guarantee no longer holds.
        /// </summary>
        public DeviceReportSystemInfo()
        {
            OperatingSystem = new DeviceReportOperatingSystem();
            Cpu = new DeviceReportCpu();
            Bios = new DeviceReportBios();
            MotherBoard = new DeviceReportMotherBoard();
            Monitor = new DeviceReportMonitor();
            System = new DeviceReportSystemSetting();
            DisksPhysical = new DeviceReportPhysicalDisks();
            DisksLogical = new DeviceReportLogicalDisks();
            Software = new DeviceReportSoftware();
            Warranty = new DeviceReportWarranty();
            Drivers = new DeviceReportDrivers();
            Firewall = new DeviceReportFirewall();
            Updates = new DeviceReportUpdates();
            Ip = new DeviceReportIpAddress();
            WsusServer = new DeviceReportWsusServer();
            Antivirus = new DeviceReportAntivirus();
            Tpm = new DeviceReportTpm();
            WindowsUpdateSettings = new DeviceReportWindowsUpdateSettings();
            DexScore = new DeviceReportDexScore();
        }

        /// <summary>
        /// The JSON key OS differs from the property name OperatingSystem; every other section uses
        /// its own name as its key.
        /// </summary>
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

        /// <summary>
        /// Drivers, Firewall, Updates, WsusServer and WindowsUpdateSettings carry ReportIgnore
        /// alongside their JsonProperty keys. Antivirus, which also feeds AntiVirusStatus, does
        /// not.
        /// </summary>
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
        /// Compatibility shim. Old code reads AntiVirusStatus as a flat string.
        /// Now Antivirus is a nested object. Map old reads → Antivirus.Status.
        /// </summary>
        [ReportIgnore]
        public string AntiVirusStatus
        {
            // Reads through a null Antivirus as null instead of throwing.
            get { return Antivirus?.Status; }
            // Assigns a new object rather than updating the existing one. Only Status and the old
            // Manufacturer carry over, so code holding the previous Antivirus instance does not
            // see the change. Order matters: setting Antivirus afterwards overwrites this status.
            set { Antivirus = new DeviceReportAntivirus { Status = value, Manufacturer = Antivirus?.Manufacturer }; }
        }

        [JsonProperty("Tpm")]
        public DeviceReportTpm Tpm { get; set; }

        [JsonProperty("WindowsUpdateSettings")]
        [ReportIgnore]
        public DeviceReportWindowsUpdateSettings WindowsUpdateSettings { get; set; }

        [JsonProperty("DexScore")]
        public DeviceReportDexScore DexScore { get; set; }
    }
}
