using System;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of PendingSubscriptionQuantities (Migration 4870): the seat count last submitted for an organization's offer
    /// and not yet seen back from Microsoft.
    /// </summary>
    public partial class PendingSubscriptionQuantityEntity
    {
        [Key]
        public int Id { get; set; }
        public int ItemId { get; set; }
        public string OfferId { get; set; }
        public int TargetQuantity { get; set; }
        public DateTimeOffset UpdatedUtc { get; set; }
    }
}
