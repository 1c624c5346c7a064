using System;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    // Columns of DeviceInfo that TalleRex.EnterpriseServer.DataBase's migrations add and WindowsAgentController reads.
    public partial class DeviceInfoEntity
    {
        public int? LowestDiskFreeSpace { get; set; }
        public bool IsFirewallOptimal { get; set; }
        public bool IsAntivirusOptimal { get; set; }
        public bool IsOperationSystemMeetSla { get; set; }
        public DateTime? CriticalUpdatesEarliestDate { get; set; }
        public bool? HasOptionalUpdate { get; set; }
        public string ExternalIpV6 { get; set; }
        public Guid? MsDefenderId { get; set; }
        public Guid? HardwareUuid { get; set; }
        public bool HasFailedUpdates { get; set; }
        public bool HasWuHealthError { get; set; }
        public bool RebootPending { get; set; }
        public string SerialNumber { get; set; }
        public DateTime? DateOfLastWindowsUpdate { get; set; }
        public int? ActualCloudUpdateMode { get; set; }
        public byte? ConnectionType { get; set; }
        public int? CloudUpdateTransitionStatus { get; set; }
        public string CloudUpdateTransitionError { get; set; }
    }
}
