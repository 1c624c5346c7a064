namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Base;

/// <summary>
/// Which capability produced a DEX event. Mirrors the standard model's source values so source
/// breakdowns read the same across formats, and so a future capability has an obvious slot to land in.
/// </summary>
public enum DeviceDexEventSource
{
    /// <summary>Windows event log</summary>
    WindowsEventLog = 1,

    /// <summary>WMI query</summary>
    Wmi = 2,

    /// <summary>Registry value</summary>
    Registry = 3,

    /// <summary>Filesystem presence or state</summary>
    FileState = 4,

    /// <summary>Network reachability probe</summary>
    NetworkProbe = 5,

    /// <summary>OS or platform API query</summary>
    SystemApi = 6,
}
