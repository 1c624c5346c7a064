using System;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of O365SubscriptionOpportunities (TalleRex.EnterpriseServer.DataBase migrations 4312, 4315): the CRM renewal opportunity of a subscription
    /// for one renewal date.
    /// </summary>
    public partial class O365SubscriptionOpportunitiesEntity
    {
        [Key]
        public int Id { get; set; }
        public Guid SubscriptionId { get; set; }
        public int OpportunityId { get; set; }
        public DateTimeOffset RenewDateOffset { get; set; }
        public int OrgItemId { get; set; }
    }
}
