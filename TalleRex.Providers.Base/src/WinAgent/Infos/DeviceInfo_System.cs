/*
 * Describes the computer as a whole as a DeviceInfo_Data subclass: current user, domain or
 * workgroup, processor counts, system types, memory and a join flag, all emitted as JSON by
 * ToString.
 */
using System.Runtime.Serialization;
using System.Security.Principal;

namespace TalleRex.Providers.WinAgent.Infos
{
    [DataContract]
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

        [DataMember]
        public int NumberOfLogicalProcessors { get; set; }

        [DataMember]
        public int NumberOfProcessors { get; set; }

        [DataMember]
        public string PCSystemType { get; set; }

        [DataMember]
        public string SystemType { get; set; }

        /// <summary>
        /// Memory appears twice, as a long total and as a double GB figure; nothing here derives
        /// one from the other, so both must be set.
        /// </summary>
        [DataMember]
        public long TotalPhysicalMemory { get; set; }

        [DataMember]
        public double TotalPhysicalMemoryGB { get; set; }

        [DataMember]
        public string Workgroup { get; set; }

        [DataMember]
        public bool AzureAdJoined { get; set; }
    }
}
