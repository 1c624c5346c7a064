namespace TalleRex.EnterpriseServer.Base.WindowsAgent;

/// <summary>
/// Represents backup information package.
/// </summary>
public class BackupPackage
{
	/// <summary>
	/// Gets or sets the installed backup jobs.
	/// </summary>
	public BackupJob[]? Jobs { get; set; }

	/// <summary>
	/// Sessions, RestorePoints and RunningJobs may be null; IsEmpty counts a null array as empty.
	/// </summary>
	public BackupJobSession[]? Sessions { get; set; }

	/// <summary>
	/// Gets or sets the backup storages.
	/// </summary>
	public BackupStorage[] Storages { get; set; }

	/// <summary>
	/// Gets or sets the backup objects.
	/// </summary>
	public BackupObject[] Objects { get; set; }

	/// <summary>
	/// Gets or sets the backup restore points.
	/// </summary>
	public BackupRestorePoint[]? RestorePoints { get; set; }

	/// <summary>
	/// Gets or sets the active object guids.
	/// </summary>
	public Guid[] ActiveObjectGuids { get; set; }

	public Guid[]? RunningJobs { get; set; }

	public DateTime? LicenseExpirationDate { get; set; }

	/// <summary>
	/// ActiveObjectGuids and LicenseExpirationDate are not checked. RunningJobs must be null: an
	/// empty RunningJobs array already makes the package non-empty.
	/// </summary>
	public bool IsEmpty =>
		(Jobs?.Length ?? 0) == 0 &&
		(Sessions?.Length ?? 0) == 0 &&
		(Storages?.Length ?? 0) == 0 &&
		(Objects?.Length ?? 0) == 0 &&
		(RestorePoints?.Length ?? 0) == 0 &&
		RunningJobs == null;
}
