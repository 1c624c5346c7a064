/*
 * Links a dynamic distribution group id to an item id and an identity Guid, and holds data only.
 */
using System;

namespace TalleRex.Providers.HostedSolution
{
    public class AssociateExchangeDynamicDistributionGroup
    {
        public int DynamicDistributionGroupId { get; set; }
        public int ItemID { get; set; }
        public Guid IdentityGuid { get; set; }
    }
}
