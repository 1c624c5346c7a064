using TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceHealth;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent;

// Effective process-ring snapshot for one device — what the shipped agent binds to and
// the management UI surfaces. ResolvedMode/RingSize are the deterministic assignment for
// the device's bucket under the resolved mode; HealthBandThreshold is metadata only.
public class DeviceProcessRingInfo
{
    /// <summary>
    /// InheritedMode is what applies without an override; ResolvedMode is the override when
    /// DeviceOverride has a value, otherwise the inherited mode.
    /// </summary>
    public ProcessRingMode OrganizationMode { get; set; }
    public ProcessRingMode?  DeviceOverride { get; set; }
    public ProcessRingMode   InheritedMode { get; set; }
    public ProcessRingMode   ResolvedMode { get; set; }
    /// <summary>
    /// Carried for display only; it does not change ResolvedMode or RingSize.
    /// </summary>
    public DexBand HealthBandThreshold { get; set; }
    public int RingSize { get; set; }
    public string Reason { get; set; }                // deterministic human sentence (no fabricated health)
};
