using System;

namespace TalleRex.EnterpriseServer.Base.Azure
{
    /// <summary>
    /// A further subscription of an organization item, with its display name (TalleRex.EnterpriseServer.DataBase Migration2172's
    /// AzureAdditionalSubscriptions row).
    /// </summary>
    public class AzureAdditionalSubscription
    {
        public int OrgItemIdForAdditionalSubscription { get; set; }
        public int OrgItemId { get; set; }
        public Guid AdditionalSubscriptionId { get; set; }
        public string FriendlyName { get; set; }
    }
}
