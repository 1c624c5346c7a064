/*
 * Five update states numbered from 1; default zero matches no member.
 */
namespace TalleRex.CoreEnterpriseServer.Code.WindowsAgent.Helpers
{
	public enum DeviceStatus
	{
		Ok = 1,
		MissingCriticalUpdates = 2,
		MissingOptionalUpdates = 3,
		NoInfo = 4,
		Updating = 5
	}
}
