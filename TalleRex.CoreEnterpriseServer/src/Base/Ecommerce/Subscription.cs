/*
 * A user's subscription to a price, optionally linked to a package, a package addon and a parent
 * subscription, with billing, cancellation and archive dates.
 */
using System;

namespace TalleRex.CoreEnterpriseServer.Base.Ecommerce
{
    public class Subscription
    {
        public int Id { get; set; }
        public int? ParentId { get; set; }
        public int? PackageId { get; set; }
        public int? PackageAddonId { get; set; }
        public int UserId { get; set; }
        public int PriceId { get; set; }
        public int? PaymentProfileId { get; set; }
        public DateTime? ArchivedAt { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime NextBillingAt { get; set; }
        public DateTime? CanceledAt { get; set; }
        public bool CancelAtEndOfPeriod { get; set; }
        /// <summary>
        /// There is no setter and the constructor sets it to true, so objects built through this
        /// constructor report true.
        /// </summary>
        public bool IsNew { get; }
        /// <summary>
        /// Having a parent id is what marks a subscription as an addon.
        /// </summary>
        public bool IsAddon()
        {
            return ParentId.HasValue;
        }

        public Subscription()
        {
            IsNew = true;
        }
    }
}
