/*
 * Service states with explicit values one to eight, so zero matches no named member.
 */
namespace TalleRex.Core.Common.ServerEntities
{
    public enum SystemServiceStatus
    {
        ContinuePending = 1,
        Paused = 2,
        PausePending = 3,
        Running = 4,
        StartPending = 5,
        Stopped = 6,
        StopPending = 7,
        Restart = 8
    }
}
