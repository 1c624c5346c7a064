/*
 * Risk levels 1 to 6: Low to High ascend, then come Hidden, None and UnknownFutureValue.
 */
namespace TalleRex.EnterpriseServer.Base.Azure.AzureSecurity
{
    public enum RiskLevel
    {
        Low = 1,
        Medium = 2,
        High = 3,
        Hidden = 4,
        None = 5,
        UnknownFutureValue = 6
    }
}
