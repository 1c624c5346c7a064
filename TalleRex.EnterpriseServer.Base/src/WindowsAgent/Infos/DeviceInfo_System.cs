/*
 * Machine-wide facts: user, domain and naming, processor counts, memory, join and reboot state,
 * hardware identifiers, and Windows Update management state. Nullable members such as the Azure AD
 * id, the hardware UUID and the cloud update fields can be left null, while plain ints and bools
 * default to zero and false.
 */
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using System;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Infos
{
    public class DeviceInfo_System : DeviceInfo_Data
    {
        public string CurrentUserName { get; set; }
        public string Domain { get; set; }

        public string ComputerDnsName { get; set; }

        public string DomainRole { get; set; }

        public string Name { get; set; }

        public int NumberOfLogicalProcessors { get; set; }

        public int NumberOfProcessors { get; set; }

        public string PCSystemType { get; set; }

        public string SystemType { get; set; }

        /// <summary>
        /// Memory in bytes and memory in GB are separate values; nothing here derives one from the
        /// other.
        /// </summary>
        public long TotalPhysicalMemory { get; set; }

        public double TotalPhysicalMemoryGB { get; set; }

        public string Workgroup { get; set; }
        public bool AzureAdJoined { get; set; }
        /// <summary>
        /// Free text rather than a bool, as is Windows11Compatibility below.
        /// </summary>
        public string PendingReboot { get; set; }

        public string Windows11Compatibility { get; set; }

        public Guid? AzureAdId { get; set; }

        public Guid? HardwareUuid { get; set; }
        public string HardwareHash { get; set; }

        public bool? WuPolicyGpoManaged { get; set; }
        public bool? LegacyWindowsUpdatePolicyPresent { get; set; }
        public CloudUpdateModeEnum? ActualCloudUpdateMode { get; set; }
        public CloudUpdateTransitionStatus? CloudUpdateTransitionStatus { get; set; }
        public string CloudUpdateTransitionError { get; set; }
    }
}
