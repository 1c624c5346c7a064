using TalleRex.EnterpriseServer.Code.ConnectWise.Models;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;

public partial class Office365LicensesController
{
    /// <summary>The interface's name for CreateOrUpdateOpportunityAsync (.OpportunitySync).</summary>
    public global::System.Threading.Tasks.Task SetConnectWiseOpportunity(MosSubscriptionForOrg subscriptionFor) =>
        CreateOrUpdateOpportunityAsync(subscriptionFor);
}
