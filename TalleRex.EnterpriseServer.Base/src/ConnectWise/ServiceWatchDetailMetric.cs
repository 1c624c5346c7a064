/*
 * Service watch detail metrics, 0 to 2 in declared order.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise
{
    public enum ServiceWatchDetailMetric
    {
        Missed,
        FollowUps,
        OldTickets
    }
}
