using System;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics;

/// <summary>
/// Everything one bundle delivery needs, identified rather than carried as
/// rows.
/// </summary>
public sealed class DiagnosticBundleDelivery
{
    /// <summary>The existing bundle row to send confirmations for.</summary>
    public int BundleId { get; set; }

    /// <summary>
    /// The identifier the bundle carries end to end.
    /// </summary>
    public Guid BundleGuid { get; set; }

    /// <summary>
    /// Identifiers only; the rows are loaded where the delivery is handled.
    /// </summary>
    public int DeviceId { get; set; }
    /// <summary>
    /// Null when there is no organisation item.
    /// </summary>
    public int? OrgItemId { get; set; }
    public int? RequestedByUserId { get; set; }

    /// <summary>
    /// Whether a diagnosis is to be generated for the bundle.
    /// </summary>
    public bool GenerateDiagnosis { get; set; }

    /// <summary>The technician's free text.</summary>
    public string Complaint { get; set; }
}
