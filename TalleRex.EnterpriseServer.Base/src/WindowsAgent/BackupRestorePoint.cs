namespace TalleRex.EnterpriseServer.Base.WindowsAgent;

/// <summary>
/// Represents backup restore point information.
/// </summary>
public class BackupRestorePoint
{
	/// <summary>
	/// Gets or sets the restore point identifier.
	/// </summary>
	public Guid Id { get; set; }

	/// <summary>
	/// Gets or sets the backup storage identifier.
	/// </summary>
	public Guid StorageId { get; set; }

	/// <summary>
	/// Gets or sets the backup object identifier.
	/// </summary>
	public Guid ObjectId { get; set; }

	/// <summary>
	/// Gets or sets property indicating whether the storage file is corrupted.
	/// </summary>
	public bool IsCorrupted { get; set; }

	/// <summary>
	/// Gets or sets property indicating whether the storage file is consisted and can be used.
	/// </summary>
	public bool IsConsistent { get; set; }

	/// <summary>
	/// Gets or sets the backup storage state.
	/// </summary>
	public int State { get; set; }

	/// <summary>
	/// Gets or sets the backup storage type.
	/// </summary>
	public int Type { get; set; }

	/// <summary>
	/// Gets or sets the backup storage algorithm.
	/// </summary>
	public int Alg { get; set; }

	/// <summary>
	/// Gets or sets a value indicating whether backup storage comply with heuristic recheck.
	/// </summary>
	public bool IsRecheckCorrupted { get; set; }

	/// <summary>
	/// Gets or sets the backup storage creation date and time.
	/// </summary>
	public DateTime CreationTime { get; set; }

	/// <summary>
	/// Gets or sets the backup storage approximate size.
	/// </summary>
	public long ApproxSize { get; set; }

	/// <summary>
	/// Gets or sets the backup job identifier.
	/// </summary>
	public Guid JobId { get; set; }
}
