/*
 * Carries one collection request: its bundle identifier, collection profile, and the requesting
 * user's id and email.
 */
using System;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics;

public sealed class DiagnosticCollectionRequest
{
    public Guid BundleGuid { get; set; }
    public DiagnosticCollectionProfile Profile { get; set; }
    public int? RequestedByUserId { get; set; }
    public string RequestedByEmail { get; set; }
}
