/*
 * Links a plan id to a subscription id together with a count.
 */
namespace TalleRex.EnterpriseServer
{
    public class PlanSubscribtionPair
    {
        public int PlanId { get; set; }
        public int SubscriptionId { get; set; }
        public int Count { get; set; }
    }
}
