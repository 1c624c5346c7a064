/*
 * Mutable input for raising or updating a device diagnosis ticket. It carries identifiers,
 * urgency, summary and description text, a markdown report and bundle details. Two async delegates
 * let the caller supply the append note and the bundle bytes lazily.
 */
using System;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;

namespace TalleRex.EnterpriseServer.Code.ConnectWise;

/// <summary>
/// Input for <see cref="IDeviceDiagnosisService.RaiseOrUpdateTicketAsync"/>.
/// </summary>
public sealed class DeviceDiagnosisTicketRequest
{
	public int DeviceId { get; set; }

	public int? OrgItemId { get; set; }

	public int AnalysisId { get; set; }

	public DiagnosisUrgency Urgency { get; set; }

	public string Summary { get; set; } = string.Empty;

	public string Description { get; set; } = string.Empty;

	/// <summary>
	/// Builds the “new analysis” section for an existing ticket.
	/// </summary>
	public Func<int, DateTime, Task<string?>> BuildAppendNoteAsync { get; set; } =
		(_, _) => Task.FromResult<string?>(string.Empty);

	public string ReportFileName { get; set; } = "diagnosis.md";

	public string ReportMarkdown { get; set; } = string.Empty;

	public string? DeepLink { get; set; }

	public long? BundleSizeBytes { get; set; }

	public string BundleFileName { get; set; } = "bundle.zip";

	/// <summary>
	/// The default reader returns null for any argument, so no bundle bytes are produced unless the
	/// caller assigns its own delegate.
	/// </summary>
	public Func<long, Task<byte[]?>> ReadBundleAsync { get; set; } =
		_ => Task.FromResult<byte[]?>(null);
}
