/*
 * Extends the Chargify Subscription with a nullable ParentId, a cancel action and extended
 * components; CancelAction defaults to Suspend, the enum's zero value.
 */
using TalleRex.Providers.Chargify.Entities;

namespace TalleRex.EnterpriseServer
{
    public enum SubscriptionCancelAction
    {
        Suspend,
        Cancel,
        Delete
    }
    public class BrilalinSubscription : TalleRex.Providers.Chargify.Entities.Subscription
    {
        public int? ParentId { get; set; }
        public SubscriptionCancelAction CancelAction { get; set; }
        public BrilalinSubscribtionComponent[] BrilalinComponents { get; set; }
    }
}
