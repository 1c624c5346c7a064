/*
 * Pending is 0, so a default-initialized value reads as Pending, not None.
 */
namespace TalleRex.Providers.HostedSolution
{
    public enum BlackBerryUserDeleteState:int
    {
        Pending = 0,
        None = 1
    }
}
