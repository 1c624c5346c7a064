using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent;

/// <summary>
/// Autopatch-related status for a single device, surfaced on the device detail blade.
/// </summary>
public class AutopatchDeviceStatus
{
    /// <summary>Device unique identifier.</summary>
    public int DeviceId { get; set; }

    /// <summary>Primary user principal name (UPN), when known from Autopatch detail.</summary>
    public string PrimaryUserPrincipalName { get; set; }

    /// <summary>Per-device cloud readiness flags.</summary>
    public CloudUpdateReadiness CloudUpdateReadiness { get; set; }

    /// <summary>Detail reasons when not fully ready.</summary>
    public CloudUpdateReadinessReasons CloudUpdateReadinessReasons { get; set; }

    /// <summary>Whether the device is fully ready for Autopatch.</summary>
    public bool IsReady => CloudUpdateReadiness is CloudUpdateReadiness.ReadyForWufb or CloudUpdateReadiness.ReadyForWufbAndAutopatch;

    /// <summary>Timestamp when readiness was last evaluated by the agent.</summary>
    public DateTime? CloudUpdateReadinessEvaluatedUtc { get; set; }

    /// <summary>Autopatch mode saved in the standalone device row.</summary>
    public CloudUpdateModeEnum CloudUpdateMode { get; set; }

    /// <summary>Autopatch mode resolved from the effective local settings view.</summary>
    public CloudUpdateModeEnum EffectiveCloudUpdateMode { get; set; }

    /// <summary>Current Autopatch mode observed on the endpoint, when known.</summary>
    public CloudUpdateModeEnum? ActualCloudUpdateMode { get; set; }

    /// <summary>Transition status reported by the agent after applying an Autopatch mode change.</summary>
    public CloudUpdateTransitionStatus? CloudUpdateTransitionStatus { get; set; }

    /// <summary>Error detail for the last failed Autopatch mode transition, when present.</summary>
    public string CloudUpdateTransitionError { get; set; }

    /// <summary>Whether a standalone or organization-level update ring policy explicitly manages this endpoint.</summary>
    public bool UpdateRingAssigned { get; set; }

    /// <summary>Whether Windows Update configuration is available for GPO management warning on <c>edit</c> / <c>apply</c>; <c>null</c> when unavailable (e.g. offline).</summary>
    public bool? WuPolicyGpoManaged { get; set; }

    /// <summary>Timestamp of the last Intune inventory import for this device (correlated by primary user).</summary>
    public DateTime? IntuneLastSyncUtc { get; set; }
}
