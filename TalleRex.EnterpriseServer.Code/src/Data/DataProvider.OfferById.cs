using System;
using System.Linq;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;

namespace TalleRex.EnterpriseServer.Code.Data
{
    public partial class DataProvider
    {
        // TalleRex.EnterpriseServer.DataBase holds no prerequisite-offer table or procedure: the prerequisites are the ids the offer itself carries
        // (PrerequisiteOffersIds), filtered, each read with its own prerequisites; an id with no offer row is left out.
        public O365Offer GetO365OfferById(string offerId, Func<string, bool> prerequisiteFilter)
        {
            var offer = GetO365OfferById(offerId);
            if (offer == null)
                return null;
            offer.PrerequisiteOffers = (offer.PrerequisiteOffersIds ?? new global::System.Collections.Generic.List<string>())
                .Where(prerequisiteFilter)
                .Select(id => GetO365OfferById(id, prerequisiteFilter))
                .Where(o => o != null)
                .ToList();
            return offer;
        }
    }
}
