/*
 * Status enums for a device's connection, update state and free disk space, each numbered from 1.
 */
namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Helpers
{
	public enum DeviceConnectStatus
	{
		Online = 1,
		Offline = 2,
		Orphaned = 3
	}

	public enum DeviceStatus
	{
		Ok = 1,
		MissingCriticalUpdates = 2,
		MissingOptionalUpdates = 3,
		NoInfo = 4,
		Updating = 5
	}

	public enum DeviceSpaceStatus
	{
		Ok = 1,
		LowSpace = 2,
		NoInfo = 3
	}

}
