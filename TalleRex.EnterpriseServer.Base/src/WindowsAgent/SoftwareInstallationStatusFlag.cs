using System;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent;

/// <summary>
/// Software installation status flag.
/// </summary>
[Flags]
public enum SoftwareInstallationStatusFlag
{
    /// <summary>
    /// Flags enum where Success = 0 means no flag is set. For that reason, Success cannot be tested
    /// with HasFlag.
    /// </summary>
    Success = 0,
    RebootPending = 1,
    OldOfficeVersionInstalled = 2
}
