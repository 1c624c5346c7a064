/*
 * Disk space states numbered from 1; default zero matches no member.
 */
namespace TalleRex.CoreEnterpriseServer.Code.WindowsAgent.Helpers
{
	public enum DeviceSpaceStatus
	{
		Ok = 1,
		LowSpace = 2,
		NoInfo = 3
	}
}
