/*
 * Describes a membership change as two lists, groups to add and groups to remove; nothing here
 * initializes them, so both start null.
 */
using System.Collections.Generic;
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.DistributionGroups
{
    [AutoDataContract]
    public class ExchangeOnlineDistributionGroupMemberOfUpdate
    {
        public List<ExchangeOnlineDistributionGroup> GroupsToAdd { get; set; }

        public List<ExchangeOnlineDistributionGroup> GroupsToRemove { get; set; }
    }
}
