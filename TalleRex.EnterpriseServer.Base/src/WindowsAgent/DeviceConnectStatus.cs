/*
 * Device connection state: Online 1, Offline 2, Orphaned 3; zero matches no member.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    public enum DeviceConnectStatus
    {
        Online = 1,
        Offline = 2,
        Orphaned = 3
    }
}
