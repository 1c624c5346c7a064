/*
 * Risk states 0 to 6; None is 0, so a default RiskState field reads as None.
 */
namespace TalleRex.EnterpriseServer.Base.Azure.AzureSecurity
{
    public enum RiskState
    {
        None = 0,
        ConfirmedSafe = 1,
        Remediated = 2,
        Dismissed = 3,
        AtRisk = 4,
        ConfirmedCompromised = 5,
        UnknownFutureValue = 6
    }
}
