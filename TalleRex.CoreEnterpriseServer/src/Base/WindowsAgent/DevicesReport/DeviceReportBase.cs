/*
 * Describes one flat report row for a device: who owns it, when it last made contact, its agent
 * version, and a set of per-product and per-setting statuses, with the full nested
 * DeviceReportInfo alongside. Every scalar value is text, so Yes/No flags, statuses and versions
 * are all stored as strings. Most of the properties carry a DisplayName label, but Users and
 * DeviceReportInfo carry none. The constructor sets nothing, so each property stays null until it
 * is assigned.
 */
namespace TalleRex.CoreEnterpriseServer.Base.WindowsAgent.DevicesReport
{
    public class DeviceReportBase
    {
        /// <summary>
        /// Leaves every property at null, including DeviceReportInfo, so code that reads through
        /// DeviceReportInfo must first check that it has been assigned.
        /// </summary>
        public DeviceReportBase()
        {
        }

        [System.ComponentModel.DisplayName("Organization")]
        public string OrganizationName { get; set; }
        
        [System.ComponentModel.DisplayName("Customer name")]
        public string CustomerName { get; set; }

        [System.ComponentModel.DisplayName("Device name")]
        public string DeviceName { get; set; }

        [System.ComponentModel.DisplayName("Device Last Contact")]
        public string DeviceLastContact { get; set; }

        /// <summary>
        /// Fits the text that DeviceReportSoftware.GetAgentVersion returns: the version of the app
        /// named exactly "TalleRex Autopilot", or "No info" when no such app is listed.
        /// </summary>
        [System.ComponentModel.DisplayName("Agent Version")]
        public string AgentVersion { get; set; }

        /// <summary>
        /// Holds text; DeviceReportSoftware's Is...Installed checks yield "Yes" or "No" for this
        /// flag and for the product flags below it.
        /// </summary>
        [System.ComponentModel.DisplayName("Tss Installed")]
        public string TssInstalled { get; set; }
        
        [System.ComponentModel.DisplayName("Tsp Installed")]
        public string TspInstalled { get; set; }

        [System.ComponentModel.DisplayName("Log Analitics Installed")]
        public string LogAnaliticsInstalled { get; set; }

        [System.ComponentModel.DisplayName("O365 Installed")]
        public string O365Installed { get; set; }

        [System.ComponentModel.DisplayName("OldOffice Installed")]
        public string OldOfficeInstalled { get; set; }
        
        [System.ComponentModel.DisplayName("Azure Informatio nProtection")]
        public string AzureInformationProtectionInstalled { get; set; }

        [System.ComponentModel.DisplayName("Adobe Acrobat")]
        public string AdobeAcrobatInstalled { get; set; }

        [System.ComponentModel.DisplayName("Teams Installed")]
        public string TeamsInstalled { get; set; }
        
        [System.ComponentModel.DisplayName("Chrome Installed")]
        public string ChromeInstalled { get; set; }

        [System.ComponentModel.DisplayName("Setting")]
        public string SettingName { get; set; }
        
        [System.ComponentModel.DisplayName("Unsigned Drivers")]
        public string UnsignedDrivers { get; set; }
        
        [System.ComponentModel.DisplayName("Intune Memberships")]
        public string IntuneMembership { get; set; }
        
        [System.ComponentModel.DisplayName("Intune Complaince Status")]
        public string IntuneComplainceStatus { get; set; }
     
        [System.ComponentModel.DisplayName("Azure IoT Name")]
        public string IoTName { get; set; }
        
        /// <summary>
        /// DeviceReportFirewall.GetFirewallStatus yields "Ok" or "Disabled", which this string can
        /// hold.
        /// </summary>
        [System.ComponentModel.DisplayName("Firewall Status")]
        public string FirewallStatus { get; set; }

        [System.ComponentModel.DisplayName("Updates Status")]
        public string UpdatesStatus { get; set; }

        /// <summary>
        /// DeviceReportWsusServer.GetWsusServerInfo can yield "No", "Yes", a not-installed message
        /// or null, and this string can hold any of them.
        /// </summary>
        [System.ComponentModel.DisplayName("WSUS Server")]
        public string WsusServerInfo { get; set; }
        [System.ComponentModel.DisplayName("Location")]
        public string LocationName { get; set; }
        [System.ComponentModel.DisplayName("Friendly Name")]
        public string FriendlyName { get; set; }
        public string Users { get; set; }

        /// <summary>
        /// Nested full report with the raw system details; the constructor does not create it, so
        /// it stays null until it is assigned.
        /// </summary>
        public DeviceReportInfo DeviceReportInfo { get; set; }
    }
}
