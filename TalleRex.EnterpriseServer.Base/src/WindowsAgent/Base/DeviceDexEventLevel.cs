namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Base;

/// <summary>
/// Standard counterpart to <see cref="DeviceDexEventSeverity"/>. Intentionally kept distinct in name
/// so the switches against each one read unambiguously.
/// </summary>
public enum DeviceDexEventLevel
{
    /// <summary>A blocking fault. Presents at the top of the list.</summary>
    Critical     = 1,

    /// <summary>A failing area: low hardware, missing anti-malware, and similar.</summary>
    Error        = 2,

    /// <summary>Degraded but workable: slow start-up, unresponsive applications.</summary>
    Warning      = 3,

    /// <summary>Contextual information with no action. The informational bucket.</summary>
    Information  = 4,
}
