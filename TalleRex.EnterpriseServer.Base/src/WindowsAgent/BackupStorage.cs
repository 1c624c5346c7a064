namespace TalleRex.EnterpriseServer.Base.WindowsAgent;

/// <summary>
/// Represents the backup storage information.
/// </summary>
public class BackupStorage
{
	/// <summary>
	/// Gets or sets the backup storage identifier.
	/// </summary>
	public Guid Id { get; set; }

	/// <summary>
	/// Gets or sets the relative backup storage file path.
	/// </summary>
	public string? FilePath { get; set; }

	/// <summary>
	/// Gets or sets the backup job identifier.
	/// </summary>
	public Guid JobId { get; set; }

	/// <summary>
	/// Gets or sets the storage creation date and time.
	/// </summary>
	public DateTime CreationTime { get; set; }

	/// <summary>
	/// Gets or sets the storage modification date and time.
	/// </summary>
	public DateTime ModificationTime { get; set; }

	/// <summary>
	/// Gets or sets the storage format version number.
	/// </summary>
	public int Version { get; set; }

	/// <summary>
	/// Gets or sets the storage compressed data size in bytes.
	/// </summary>
	public long BackupSize { get; set; }

	/// <summary>
	/// Gets or sets the storage decompressed data size in bytes.
	/// </summary>
	public long DataSize { get; set; }

	/// <summary>
	/// Gets or sets the deduplication compression ratio.
	/// </summary>
	public int DedupRatio { get; set; }

	/// <summary>
	/// Gets or sets the compression ratio.
	/// </summary>
	public int CompressRatio { get; set; }

	/// <summary>
	/// Gets or sets the storage type.
	/// </summary>
	public int Type { get; set; }
}
