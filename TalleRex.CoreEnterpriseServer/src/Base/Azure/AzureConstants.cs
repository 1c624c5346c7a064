/*
 * An Azure subscription id constant, plus enums for subscription type and partner type, both
 * numbered from 0.
 */
namespace TalleRex.CoreEnterpriseServer.Base.Azure
{
    public static class AzureConstants
    {
        public const string EmptySubscriptionId = "00000000-0000-0000-0000-000000000000";
    }

    public enum SubscriptionType
    {
        CSPSubscription = 0,
        AzurePlan = 1
    }

    public enum CloudSolutionPartnerType
    {
        Direct = 0,
        InDirect = 1
    }
}
