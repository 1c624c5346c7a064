/*
 * Holds computer-wide settings of a device report as DisplayName-labeled strings, covering the
 * current user, domain or workgroup membership, processor counts, memory and Azure AD join state.
 */
namespace TalleRex.CoreEnterpriseServer.Base.WindowsAgent.DevicesReport
{
    public class DeviceReportSystemSetting
    {
        [System.ComponentModel.DisplayName("System current user name")]
        public string CurrentUserName { get; set; }

        [System.ComponentModel.DisplayName("System domain")]
        public string Domain { get; set; }

        [System.ComponentModel.DisplayName("System domain role")]
        public string DomainRole { get; set; }

        [System.ComponentModel.DisplayName("System name")]
        public string Name { get; set; }

        [System.ComponentModel.DisplayName("System number of logical processors")]
        public string NumberOfLogicalProcessors { get; set; }

        [System.ComponentModel.DisplayName("System number of processors")]
        public string NumberOfProcessors { get; set; }

        [System.ComponentModel.DisplayName("System PC system yype")]
        public string PcSystemType { get; set; }

        [System.ComponentModel.DisplayName("System system type")]
        public string SystemType { get; set; }

        /// <summary>
        /// Memory appears twice, raw and in gigabytes, as two separate strings; nothing here
        /// derives one from the other.
        /// </summary>
        [System.ComponentModel.DisplayName("System total physical memory")]
        public string TotalPhysicalMemory { get; set; }
        
        [System.ComponentModel.DisplayName("System total physical memory GB")]
        public string TotalPhysicalMemoryGb { get; set; }

        [System.ComponentModel.DisplayName("System workgroup")]
        public string Workgroup { get; set; }

        /// <summary>
        /// Text rather than a bool, so the join state is kept in whatever form it was reported.
        /// </summary>
        [System.ComponentModel.DisplayName("AzureAd Joined")]
        public string AzureAdJoined { get; set; }
    }
}
