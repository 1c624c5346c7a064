using System;

// Declared by no folder: the data that the server agent's "VirtualizationServer2016" service (011) and its controller
// (044) pass between the enterprise server (001's proxy) and the Hyper-V provider. No caller reads their members, so
// they carry none; VirtualHardDiskType and PortProfile are 026's (ExchangeOnlineService.cs, VirtualNetworkSubnets.cs).
namespace TalleRex.Providers.Virtualization
{
    [Serializable]
    public class VirtualMachine
    {
    }

    [Serializable]
    public class KvpExchangeDataItem
    {
    }

    [Serializable]
    public class VmReplication
    {
    }

    [Serializable]
    public class ReplicationDetailInfo
    {
    }

    [Serializable]
    public class VirtualHardDiskInfo
    {
    }

    public enum ReturnCode
    {
    }

    public enum ChangeJobStateReturnCode
    {
    }

    public enum VirtualHardDiskType
    {
        /// <summary>
        /// Numbering starts at 2, so a default value of 0 matches no disk type.
        /// </summary>
        Fixed = 2, Dynamic = 3, Differencing = 4, PhysicalDrive = 5
    }

    /// <summary>
    /// Id and display Name of a port profile. Neither value is required or checked here.
    /// </summary>
    public class PortProfile
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
