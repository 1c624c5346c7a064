using System;

// The data that the server agent's "VirtualizationServer2016" service (TalleRex.Providers.WebServices) and its controller
// (TalleRex.Server) pass between the enterprise server (TalleRex.CoreEsToServerProxy's proxy) and the Hyper-V provider, with the members these read and set.
namespace TalleRex.Providers.Virtualization
{
    /// <summary>A service item: the enterprise server keeps each machine of a space (its Name, ServiceId, CreatedDate ...).</summary>
    [Serializable]
    public class VirtualMachine : TalleRex.Providers.Base.Common.ServiceProviderItem
    {
        // What the Hyper-V providers (TalleRex.Providers.Virtualization.HyperV) read and set, and the portal's VM grid (TalleRex.Portal.Modules) reads.
        public string VirtualMachineId { get; set; }
        public VirtualMachineState State { get; set; }
        public ReplicationState ReplicationState { get; set; }
        public int CpuUsage { get; set; }
        public int RamUsage { get; set; }
        public int RamSize { get; set; }
        public int ProcessorCount { get; set; }
        public int Generation { get; set; }
        public long Uptime { get; set; }
        public string Heartbeat { get; set; }
        public string[] VirtualHardDrivePath { get; set; }
        public string[] AvailabilitySets { get; set; }
        public string ScvmmTemplateId { get; set; }
        // Set by TalleRex.Portal.Modules's create-by-template wizard (its settings controls and summary): the machine's dynamic memory and secure boot.
        public DynamicMemory DynamicMemory { get; set; }
        public bool SecureBootEnabled { get; set; }
    }

    [Serializable]
    public class KvpExchangeDataItem
    {
        public string Name { get; set; }
        public string Data { get; set; }
    }

    [Serializable]
    public class VmReplication
    {
        public string Thumbprint { get; set; }
        public string[] VhdToReplicate { get; set; }
        public ReplicaFrequency ReplicaFrequency { get; set; }
        public int AdditionalRecoveryPoints { get; set; }
        public int VSSSnapshotFrequencyHours { get; set; }
    }

    [Serializable]
    public class ReplicationDetailInfo
    {
        public VmReplicationMode Mode { get; set; }
        public ReplicationState State { get; set; }
        public ReplicationHealth Health { get; set; }
        public string HealthDetails { get; set; }
        public string PrimaryServerName { get; set; }
        public string ReplicaServerName { get; set; }
        public DateTime? LastSynchronizedAt { get; set; }
    }

    [Serializable]
    public class VirtualHardDiskInfo
    {
        public string Path { get; set; }
        public string ParentPath { get; set; }
        public VirtualHardDiskFormat DiskFormat { get; set; }
        public VirtualHardDiskType DiskType { get; set; }
        public long FileSize { get; set; }
        public long MaxInternalSize { get; set; }
        public bool Attached { get; set; }
    }

    public enum ReturnCode
    {
        // The return values of Hyper-V's management methods.
        OK = 0, JobStarted = 4096, Failed = 32768
    }

    public enum ChangeJobStateReturnCode
    {
        // The return values of CIM_ConcreteJob.RequestStateChange.
        OK = 0, Failed = 4, TransitionStarted = 4096, InvalidStateTransition = 4097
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
