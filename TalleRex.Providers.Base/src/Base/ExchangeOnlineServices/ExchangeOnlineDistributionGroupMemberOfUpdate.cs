    /*
     * Two group lists describing a membership change; either may be null, since neither is
     * initialized here.
     */
    namespace TalleRex.Providers.Base.ExchangeOnlineServices
    {
        public class ExchangeOnlineDistributionGroupMemberOfUpdate
        {
            public List<ExchangeOnlineDistributionGroup> GroupsToAdd { get; set; }
            public List<ExchangeOnlineDistributionGroup> GroupsToRemove { get; set; }
        }
    }
