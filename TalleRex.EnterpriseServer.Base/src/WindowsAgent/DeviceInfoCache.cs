using System;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Infos;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    /// <summary>
    /// What the server keeps on a device's own row from the agent's last info: worked out once when the info
    /// arrives, so lists and alerts need not parse it again.
    /// </summary>
    public class DeviceInfoCache
    {
        public string AgentVersion { get; set; }
        public int? LowestDiskFreeSpace { get; set; }
        public bool IsFirewallOptimal { get; set; }
        public bool IsAntivirusOptimal { get; set; }
        public bool IsOperationSystemMeetSla { get; set; }
        public DateTime? CriticalUpdatesEarliestDate { get; set; }
        public DateTime? DateOfLastWindowsUpdate { get; set; }
        public bool? HasOptionalUpdate { get; set; }
        public bool HasFailedUpdates { get; set; }
        public bool HasWuHealthError { get; set; }
        public bool RebootPending { get; set; }
        public bool AzureAdJoined { get; set; }
        public string ExternalIp { get; set; }
        public string ExternalIpV6 { get; set; }
        public string OsCaption { get; set; }
        public string OsBuildNumber { get; set; }
        public string ScreenConnectId { get; set; }
        public Guid? HardwareUuid { get; set; }
        public string SerialNumber { get; set; }
        public Guid? AzureAdId { get; set; }
        public bool? WuPolicyGpoManaged { get; set; }
        public CloudUpdateModeEnum? ActualCloudUpdateMode { get; set; }
        public CloudUpdateTransitionStatus? CloudUpdateTransitionStatus { get; set; }
        public string CloudUpdateTransitionError { get; set; }
        public NetworkAdapterConnectionTypeEnum? ConnectionType { get; set; }
    }
}
