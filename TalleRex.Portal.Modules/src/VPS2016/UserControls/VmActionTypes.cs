/*
 * Vm actions numbered 0 to 9, with None as the default value.
 */
namespace TalleRex.Portal.VPS2016.UserControls
{
    public enum VmActionTypes
    {
        None = 0,
        Start = 1,
        TurnOff = 2,
        ShutDown = 3,
        Reset = 4,
        Pause = 5,
        Save = 6,
        Reboot = 7,
        Resume = 8,
        Snapshot = 9
    }
}
