namespace TalleRex.EnterpriseServer.Base.WindowsAgent;

/// <summary>
/// Represents an object being backed up or restored.
/// </summary>
public class BackupObject
{
	/// <summary>
	/// Gets or sets the backup object identifier.
	/// </summary>
	public Guid Id { get; set; }

	/// <summary>
	/// Gets or sets the backup object name.
	/// </summary>
	public string? ObjectName { get; set; }

	/// <summary>
	/// ObjectName is nullable, so this can return null.
	/// </summary>
	public override string ToString()
	{
		return ObjectName;
	}
}
