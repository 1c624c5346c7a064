using System;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics;

/// <summary>
/// Everything needed to write the follow-up messages once the agent has
/// confirmed the archive. OrgItemId is copied on rather than re-derived.
/// </summary>
public sealed class DiagnosticBundleReadyNotice
{
    public int BundleId { get; set; }
    public int DeviceId { get; set; }
    public int? OrgItemId { get; set; }
    public DiagnosticCollectionProfile Profile { get; set; }
    public string DeviceName { get; set; }
    public int? RequestedByUserId { get; set; }
    /// <summary>
    /// Defaults to empty rather than null.
    /// </summary>
    public string SendTo { get; set; } = string.Empty;
    public string DownloadUrl { get; set; }
    /// <summary>
    /// Set when no download URL could be produced.
    /// </summary>
    public string DownloadUnavailableReason { get; set; }
    /// <summary>
    /// Only meaningful when DownloadUrl is set.
    /// </summary>
    public DateTime LinkExpiresAtUtc { get; set; }
    public bool IsPartial { get; set; }
    public string FailedCollectors { get; set; }

    /// <summary>
    /// The diagnostics page this device's notes link to.
    /// </summary>
    public string DiagnosticsPageUrl { get; set; }
}
