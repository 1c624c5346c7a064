/*
 * Four byte-backed band levels, 0 to 3, and a set of reason flags that combine with OR.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceHealth
{
    /// <summary>Overall DEX band.</summary>
    public enum DexBand : byte
    {
        Healthy = 0,
        Caution = 1,
        Degraded = 2,
        Critical = 3,
    }

    /// <summary>Bitmask explaining which dimension(s) drove an overall band.</summary>
    [Flags]
    public enum DexReason
    {
        None = 0,
        /// <summary>
        /// Each reason owns one bit, so Cpu | Memory is 3 and all ten together are 1023.
        /// </summary>
        Cpu = 1 << 0,
        Memory = 1 << 1,
        DiskCapacity = 1 << 2,
        DiskPerformance = 1 << 3,
        DexEvents = 1 << 4,
        Connectivity = 1 << 5,
        Gpu = 1 << 6,
        Hardware = 1 << 7,
        Wifi = 1 << 8,
        UpdateHealth = 1 << 9,
    }
}
