namespace TalleRex.EnterpriseServer.Base.WindowsAgent;

/// <summary>
/// Represents backup restore point information.
/// </summary>
public class BackupRestorePointWithObject : BackupRestorePoint
{
	/// <summary>
	/// Gets or sets the backup object information.
	/// </summary>
	public BackupObject Object { get; set; }
}
