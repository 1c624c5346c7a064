/*
 * Azure subscription kinds with explicit values 0 to 3; CSPSubscription is the default.
 */
namespace TalleRex.EnterpriseServer.Base.Azure
{
    public enum SubscriptionType
    {
        CSPSubscription = 0,
        AzurePlan = 1,
        IaaS = 2,
        Paas = 3
    }
}
