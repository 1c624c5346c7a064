namespace TalleRex.EnterpriseServer.Base.WindowsAgent;

/// <summary>
/// Represents backup job session process information.
/// </summary>
public class BackupJobSession
{
	/// <summary>
	/// Gets or sets the session identifier.
	/// </summary>
	public Guid Id { get; set; }

	/// <summary>
	/// Gets or sets the job identifier.
	/// </summary>
	public Guid JobId { get; set; }

	/// <summary>
	/// Gets or sets the session creation time.
	/// </summary>
	public DateTime CreationTime { get; set; }

	/// <summary>
	/// Gets or sets the session end time.
	/// </summary>
	public DateTime EndTime { get; set; }

	/// <summary>
	/// Gets or sets the session result code.
	/// </summary>
	public int Result { get; set; }

	/// <summary>
	/// Progress is stored as given, with no range check here.
	/// </summary>
	public int Progress { get; set; }

	/// <summary>
	/// Gets or sets the session log in XML format.
	/// </summary>
	public string? LogXml { get; set; }

	/// <summary>
	/// Gets or sets the session reason information related to the session failure.
	/// </summary>
	public string? Reason { get; set; }
}
