/*
 * Connection states numbered from 1, so default zero matches no member.
 */
namespace TalleRex.CoreEnterpriseServer.Code.WindowsAgent.Helpers
{
	public enum DeviceConnectStatus
	{
		Online = 1, 
		Offline = 2,
		Orphaned = 3
	}
}
