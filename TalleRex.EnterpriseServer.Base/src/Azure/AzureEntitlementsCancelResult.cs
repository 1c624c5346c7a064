using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.Azure
{
    /// <summary>
    /// The outcome of cancelling an organization's live Azure subscriptions: those Partner Center
    /// accepted, and those that failed with their error.
    /// </summary>
    public class AzureEntitlementsCancelResult
    {
        public List<LiveAzureEntitlement> Accepted { get; set; } = new List<LiveAzureEntitlement>();

        public List<LiveAzureEntitlement> Failed { get; set; } = new List<LiveAzureEntitlement>();
    }
}
