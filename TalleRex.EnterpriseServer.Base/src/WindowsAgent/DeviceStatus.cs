/*
 * Device update state, Ok 1 to Updating 5; the default zero matches no member.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent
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
