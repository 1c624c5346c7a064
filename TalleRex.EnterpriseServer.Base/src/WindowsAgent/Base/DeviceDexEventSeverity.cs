namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Base;

/// <summary>
/// Severity vocabulary for DEX events. Unlike the standard model's <see cref="DeviceDexEventLevel"/>
/// there is no informational tier here: DEX only records things that need attention, so the floor is
/// <see cref="Low"/>. Anything below that would simply not be raised.
/// </summary>
public enum DeviceDexEventSeverity
{
    /// <summary>Worth recording, no action expected.</summary>
    Low      = 1,

    /// <summary>Degrading, not yet affecting the user.</summary>
    Medium   = 2,

    /// <summary>Affecting the user, needs attention.</summary>
    High     = 3,

    /// <summary>Blocking, drives the worst status band.</summary>
    Critical = 4,
}
