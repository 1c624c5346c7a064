namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
	/// <summary>
	/// BitLocker recovery key information.
	/// </summary>
	public class BitLockerRecoveryKeyInfo
	{
		/// <summary>
		/// Gets the volume mount point (drive letter).
		/// </summary>
		public string MountPoint { get; set; }

		/// <summary>
		/// Gets the key protector ID.
		/// </summary>
		public string KeyProtectorId { get; set; }

		/// <summary>
		/// Gets the 48-digit recovery password.
		/// </summary>
		public string RecoveryPassword { get; set; }
	}
}
