/*
 * SLA score kinds, 0 to 5 in declared order.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    public enum ConnectWiseApiSlaScores
    {
        Lag, Compliance, Responded, RespPlan, Resolved, UtilizationRate
    }
}
