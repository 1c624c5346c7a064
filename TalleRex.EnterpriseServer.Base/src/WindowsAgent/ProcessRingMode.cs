namespace TalleRex.EnterpriseServer.Base.WindowsAgent;

public enum ProcessRingMode
{
    /// <summary>
    /// Off = 0 is the default.
    /// </summary>
    Off = 0,
    On = 1,
    /// <summary>
    /// Process by health band.
    /// </summary>
    ByHealthBand = 2,
    // The names DiagnosticsProcessRingResolver gives the same modes.
    Enabled = On,
    Disabled = Off,
    EnabledFromBand = ByHealthBand,
}
