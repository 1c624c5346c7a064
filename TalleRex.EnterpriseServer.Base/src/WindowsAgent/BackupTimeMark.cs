/*
 * Holds two optional timestamps, each null when unset.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
	public class BackupTimeMark
	{
		public DateTime? LastSessionTime { get; set; }

		public DateTime? LastStorageTime { get; set; }
	}
}
