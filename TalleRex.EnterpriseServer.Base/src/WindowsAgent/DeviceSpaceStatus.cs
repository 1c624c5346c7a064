/*
 * Drive space state: Ok 1, LowSpace 2, NoInfo 3; zero matches no member.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    public enum DeviceSpaceStatus
    {
        Ok = 1,
        LowSpace = 2,
        NoInfo = 3
    }
}
