namespace TalleRex.EnterpriseServer.Base.WindowsAgent;

/// <summary>
/// Each threshold is nullable and therefore optional; the evaluator needs concrete values.
/// </summary>
public class BackupReportPolicy
{
	public int? MaxLastSeenDaysCount { get; set; }

	public int? MinRestorePointsCount { get; set; }

	public int? MinValidCopyCount { get; set; }

	public int? MinRpoDaysAllowed { get; set; }

	/// <summary>
	///	Whether customers are allowed to override these values.
	/// </summary>
	public bool AllowCustomerOverride { get; set; }
}
