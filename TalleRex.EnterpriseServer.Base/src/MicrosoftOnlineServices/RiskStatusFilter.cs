/*
 * Filter for risk entries: Active (0, the default), Cleared (1) or All (2).
 */
namespace TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices
{
    public enum RiskStatusFilter
    {
        Active = 0,
        Cleared,
        All,
    }
}
