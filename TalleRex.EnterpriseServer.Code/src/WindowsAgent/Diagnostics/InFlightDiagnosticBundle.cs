using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics;

/// <summary>
/// The facts the server needs to finish a diagnostics run: which bundle the agent is uploading,
/// its session guid, the requested profile and when the run was requested.
/// </summary>
/// <param name="BundleId">The bundle's id.</param>
/// <param name="BundleGuid">The agent's session guid for the bundle.</param>
/// <param name="Profile">The requested collection profile.</param>
/// <param name="RequestedAtUtc">When the run was requested.</param>
public sealed record InFlightDiagnosticBundle(
    int BundleId,
    Guid BundleGuid,
    DiagnosticCollectionProfile Profile,
    DateTime RequestedAtUtc)
{
    /// <summary>
    /// How long a run whose outcome never arrived is kept.
    /// </summary>
    public static readonly TimeSpan Window = TimeSpan.FromMinutes(30);
}
