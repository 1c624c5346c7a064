using System;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;

namespace TalleRex.EnterpriseServer.Code.Data
{
    public partial interface IDataProvider
    {
        /// <summary>
        /// The offer (GetO365OfferById) with its prerequisite offers filled, only those whose offer id the filter accepts,
        /// each read the same way (CustomersQuotasReport builds its prerequisite chains from them).
        /// </summary>
        O365Offer GetO365OfferById(string offerId, Func<string, bool> prerequisiteFilter);
    }
}
