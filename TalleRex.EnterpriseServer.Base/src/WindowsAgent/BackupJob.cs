namespace TalleRex.EnterpriseServer.Base.WindowsAgent;

/// <summary>
/// Represents backup job information.
/// </summary>
public class BackupJob
{
	/// <summary>
	/// Gets or sets the backup job identifier.
	/// </summary>
	public Guid Id { get; set; }

	/// <summary>
	/// Gets or sets the backup job name.
	/// </summary>
	public string? Name { get; set; }

	/// <summary>
	/// Gets or sets a value indicating whether the job is deleted.
	/// </summary>
	public bool IsDeleted { get; set; }

	/// <summary>
	/// Gets or sets the latest backup job result.
	/// </summary>
	public int LatestResult { get; set; }

	/// <summary>
	/// Gets or sets the backup job description.
	/// </summary>
	public string? Description { get; set; }

	/// <summary>
	/// Gets or sets the job creation date.
	/// </summary>
	public DateTime? CreationDate { get; set; }

	/// <summary>
	/// Gets or sets the job version.
	/// </summary>
	public long? Version { get; set; }

	/// <summary>
	/// Gets or sets the job type.
	/// </summary>
	public int Type { get; set; }

	/// <summary>
	/// Gets or sets a value indicating whether the job is enabled.
	/// </summary>
	public bool Enabled { get; set; }
}
