/*
 * Defines a result wrapper holding a list and a count, and a row type for one device with
 * identity, organization, location, current user, OS caption and DEX score details.
 */
using TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceHealth;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent;

/// <summary>
/// DEX diagnostics result — one row per device with its current degradation attribution.
/// </summary>
public class DeviceDexDiagnosticsResult
{
    /// <summary>
    /// Items starts as an empty list, so a new result can be appended to without a null check.
    /// </summary>
    public DeviceDexDiagnosticsResult()
    {
        Items = new List<DeviceDexDiagnostic>();
    }

    public List<DeviceDexDiagnostic> Items { get; set; }
    /// <summary>
    /// Count is set on its own and is not derived from the length of Items.
    /// </summary>
    public int Count { get; set; }
}

public class DeviceDexDiagnostic
{
    public int DeviceId { get; set; }

    public Guid Guid { get; set; }

    public string Name { get; set; }

    public bool Online { get; set; }

    public string OrganizationName { get; set; }

    public int OrgItemId { get; set; }

    public string LocationName { get; set; }

    public string CurrentUser { get; set; }

    public string OsCaption { get; set; }

    /// <summary>
    /// The score, band, top factor and rollup issue are nullable and stay null unless they are set.
    /// </summary>
    public int? DexScoreOverall { get; set; }

    public DexBand? DexBand { get; set; }

    public short? TopIssueFactor { get; set; }

    public string TopIssueText { get; set; }

    public DexRollupIssue? RollupIssue { get; set; }

    public string ScreenConnectId { get; set; }

    public bool ScreenConnectIntegration { get; set; }
}
