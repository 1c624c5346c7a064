/*
 * Holds machine-level settings for one device: identity, domain or workgroup membership, processor
 * and memory counts, Azure AD join state, reboot and Windows 11 readiness, and Windows Update
 * policy flags. Every value is a string with a DisplayName label, including counts and yes/no
 * style flags, and nothing here parses or validates them.
 */
using System.ComponentModel;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesReport
{
    public class DeviceReportSystemSetting
    {

        [DisplayName("System current user name")]
        public string CurrentUserName { get; set; }

        [DisplayName("System domain")]
        public string Domain { get; set; }

        [DisplayName("System domain role")]
        public string DomainRole { get; set; }

        [DisplayName("System name")]
        public string Name { get; set; }

        [DisplayName("System number of logical processors")]
        public string NumberOfLogicalProcessors { get; set; }

        [DisplayName("System number of processors")]
        public string NumberOfProcessors { get; set; }

        [DisplayName("System PC system yype")]
        public string PcSystemType { get; set; }

        [DisplayName("System system type")]
        public string SystemType { get; set; }

        /// <summary>
        /// Memory appears twice, as a raw value and in gigabytes, in separate strings; nothing here
        /// derives one from the other.
        /// </summary>
        [DisplayName("System total physical memory")]
        public string TotalPhysicalMemory { get; set; }

        [DisplayName("System total physical memory GB")]
        public string TotalPhysicalMemoryGb { get; set; }

        [DisplayName("System workgroup")]
        public string Workgroup { get; set; }

        /// <summary>
        /// AzureAdJoined is text rather than bool, so its exact values depend on whatever filled
        /// the report.
        /// </summary>
        [DisplayName("AzureAd Joined")]
        public string AzureAdJoined { get; set; }

        [DisplayName("AzureAd ID")]
        public string AzureAdId { get; set; }

        [DisplayName("Pending Reboot")]
        public string PendingReboot { get; set; }

        [DisplayName("Windows 11 Compatibility Result")]
        public string Windows11Compatibility { get; set; }

        [DisplayName("Group Policy Managed")]
        public string WuPolicyGpoManaged { get; set; }

        [DisplayName("Legacy Windows Update Policy Present")]
        public string LegacyWindowsUpdatePolicyPresent { get; set; }
    }
}
