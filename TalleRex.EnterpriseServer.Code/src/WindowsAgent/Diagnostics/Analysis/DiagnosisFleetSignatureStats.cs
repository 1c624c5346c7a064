using System;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics.Analysis;

/// <summary>
/// How one finding signature stands on the other devices of the fleet within the lookup window:
/// what DiagnosisFleetLookup returns and DiagnosisDigestIndex.AttachFleet writes as a P item.
/// </summary>
public sealed class DiagnosisFleetSignatureStats
{
    public string Signature { get; set; }
    public int OtherDevices { get; set; }
    public int SameOrganization { get; set; }
    public int Elsewhere { get; set; }
    public DateTime FirstSeenUtc { get; set; }
    public int DevicesLastWeek { get; set; }
    public int DevicesWeekBefore { get; set; }
    public bool Rising { get; set; }
    public bool HasBaseline { get; set; }
}
