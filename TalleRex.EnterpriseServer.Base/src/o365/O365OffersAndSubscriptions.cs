using System;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.MicrosoftOnlineServices;

namespace TalleRex.EnterpriseServer.Base.o365
{
    /// <summary>
    /// The offers a tenant's licences with unconsumed units can be bought under, with the tenant's subscriptions
    /// (TalleRex.EnterpriseServer.Code's Office365LicensesController.GetExternalLicensesOffersForTenant).
    /// </summary>
    [Serializable]
    public class O365OffersAndSubscriptions
    {
        public O365Offer[] Offers { get; set; }
        public MosSubscription[] Subscriptions { get; set; }
    }
}
