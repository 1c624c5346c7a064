/*
 * Two serializable data holders. The first holds a package's subscription settings: product,
 * payment profile, coupon, cancel-at-period-end, next billing time and components. The second
 * holds an add-on component's product with its upgrade and downgrade proration scheme strings.
 */
using System;
using System.Xml.Serialization;
using TalleRex.Providers.Chargify.Entities;

namespace TalleRex.EnterpriseServer
{
    [Serializable]
    public class PackageSubscriptionInfo
    {
        public bool Enabled { get; set; }                
        public int ProductId { get; set; }        
        public int PaymentProfileId { get; set; }               
        public string Coupon { get; set; }        
        public bool? CancelAtEndOfPeriod { get; set; }        
        public DateTime? NextBillingAt { get; set; }
        public BrilalinSubscribtionComponent[] Components { get; set; }
    }

    [Serializable]
    public class PackageAddonSubscriptionComponentInfo
    {
        public int? ProductId { get; set; }
        public string proration_upgrade_scheme { get; set; }                
        public string proration_downgrade_scheme { get; set; }
    }
}
