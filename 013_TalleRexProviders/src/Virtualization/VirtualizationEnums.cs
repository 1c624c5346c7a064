// Taken from 026 (026_TalleRexCoreCommonProvidersBase/src/ExchangeOnlineServices/ExchangeOnlineService.cs), the older
// copy of these contracts, under the namespace of the Hyper-V providers and the server agent's service.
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
