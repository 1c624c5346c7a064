/*
 * Computer-level facts: user, domain and workgroup, processor counts, system type and memory.
 * Memory is stored twice, as bytes and as GB, with nothing here keeping the two in step.
 */
using System.Management.Automation;
using System.Runtime.Serialization;
using TalleRex.Core.Common.Attributes;
using TalleRex.Core.Common.Helpers;

namespace TalleRex.Core.Common.Providers.Base.WinAgent.Infos
{
    [AutoDataContract]
    public class DeviceInfo_System : DeviceInfo_Data
    {
        [DataMember]
        public string CurrentUserName { get; set; }

        [DataMember]
        public string Domain { get; set; }

        [DataMember]
        public string DomainRole { get; set; }

        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Logical processors are counted separately from NumberOfProcessors; both are 0 until set.
        /// </summary>
        [DataMember]
        public int NumberOfLogicalProcessors { get; set; }

        [DataMember]
        public int NumberOfProcessors { get; set; }

        [DataMember]
        public string PCSystemType { get; set; }

        [DataMember]
        public string SystemType { get; set; }

        [DataMember]
        public long TotalPhysicalMemory { get; set; }

        [DataMember]
        public double TotalPhysicalMemoryGB { get; set; }

        [DataMember]
        public string Workgroup { get; set; }

        /// <summary>
        /// Explicitly false by default and, unlike the other members, not marked [DataMember].
        /// </summary>
        public bool AzureAdJoined { get; set; } = false;
    }
}
