using System;
using System.Collections.Generic;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.WindowsDefenderATP
{
    /// <summary>
    /// A machine as Defender for Endpoint reports it; EsMapper copies it into AzureDefenderMachineEntity by name,
    /// its IpAddresses into AzureDefenderMachineIpEntity and its MachineTags into AzureDefenderMachineTagEntity.
    /// The enterprise server matches it to a device by AadDeviceId, else by an adapter's MacAddress.
    /// </summary>
    [Serializable]
    public class WindowsDefenderMachine
    {
        public string Id { get; set; }
        public string ComputerDnsName { get; set; }
        public DateTime? FirstSeen { get; set; }
        public DateTime? LastSeen { get; set; }
        public string OsPlatform { get; set; }
        public string OsProcessor { get; set; }
        public string LastIpAddress { get; set; }
        public string LastExternalIpAddress { get; set; }
        public string OsBuild { get; set; }
        public string HealthStatus { get; set; }
        public string RbacGroupId { get; set; }
        public string RbacGroupName { get; set; }
        public string RiskScore { get; set; }
        public string ExposureLevel { get; set; }
        public bool IsAadJoined { get; set; }
        public Guid? AadDeviceId { get; set; }
        public int? CriticalityLevel { get; set; }
        public List<WindowsDefenderMachineIpAddress> IpAddresses { get; set; }
        public List<string> MachineTags { get; set; }
    }

    [Serializable]
    public class WindowsDefenderMachineIpAddress
    {
        public string IpAddress { get; set; }
        public string MacAddress { get; set; }
        public string Type { get; set; }
        public string OperationalStatus { get; set; }
    }
}
