namespace TalleRex.Providers.Virtualization
{
    public enum ConcreteJobRequestedState
    {
        /// <summary>
        /// Numbering starts at 2, so a default value of 0 matches no requested state.
        /// </summary>
        Start = 2, Suspend = 3, Terminate = 4, Kill = 5
    }
    public enum PerformanceMetricCounter
    {
        CpuPercent, MemoryInUseGB, NetworkKBPS, IOPS, LatencyMS, ThroughputKBPS
    }
    public enum ThumbnailSize
    {
        /// <summary>
        /// Numbering starts at 5, so a default value of 0 matches no size.
        /// </summary>
        Small80x60 = 5, Medium160x120 = 6, Large320x240 = 7
    }
    public enum VirtualMachineRequestedState
    {
        /// <summary>
        /// Values are explicit and not in numeric order. Reboot (5) and Resume (6) sit after Pause
        /// and Save in the source but keep their numbers. Changing any number changes what already
        /// stored values mean.
        /// </summary>
        Start = 2, TurnOff = 3, ShutDown = 4, Reset = 10, Pause = 32768, Save = 32769, Reboot = 5, Resume = 6
    }
}

// VirtualMachineState is the state of Hyper-V's Get-VM (Microsoft.HyperV.PowerShell.VMState), which TalleRex.Providers.Virtualization.HyperV parses by name.
namespace TalleRex.Providers.Virtualization
{
    public enum VirtualMachineState
    {
        /// <summary>
        /// Zero is no state Hyper-V reports; the SCVMM provider gives it to an incomplete configuration.
        /// </summary>
        Unknown = 0, Other = 1, Running = 2, Off = 3, Stopping = 4, Saved = 6, Paused = 9, Starting = 10, Reset = 11,
        Saving = 32773, Pausing = 32776, Resuming = 32777, FastSaved = 32779, FastSaving = 32780
    }
    public enum ReplicationState
    {
        Disabled = 0, Error = 1, FailOverWaitingCompletion = 2, FailedOver = 3, NotApplicable = 4,
        ReadyForInitialReplication = 5, InitialReplicationInProgress = 6, Replicating = 7,
        Resynchronizing = 8, ResynchronizeSuspended = 9, Suspended = 10, SyncedReplicationComplete = 11,
        WaitingForInitialReplication = 12, WaitingForStartResynchronize = 13,
        PreparedForFailover = 14,
        /// <summary>
        /// Named by the SCVMM provider for a VM whose manager reports no replication state.
        /// </summary>
        None = 15
    }
    public enum ReplicationHealth
    {
        Critical, Warning, Normal, NotApplicable
    }
    public enum ReplicaFrequency
    {
        /// <summary>
        /// Values are the interval in seconds, so a cast gives 30, 300 or 900 directly.
        /// </summary>
        Seconds30 = 30, Minutes5 = 300, Minutes15 = 900
    }
    public enum VmReplicationMode
    {
        None = 0, Primary = 1, Replica = 2, TestReplica = 3
    }
    public enum VirtualHardDiskFormat
    {
        VHD, VHDX
    }
}
