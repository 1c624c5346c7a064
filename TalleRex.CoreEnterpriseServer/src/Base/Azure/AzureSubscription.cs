/*
 * Links an organization item id to an Azure subscription GUID, with a numeric Code.
 */
using System;

namespace TalleRex.CoreEnterpriseServer.Base.Azure
{
    public class AzureSubscription
    {
        public int Code { get; set; }
        public int OrganizationItemId { get; set; }
        public Guid SubscriptionId { get; set; }
    }
}
