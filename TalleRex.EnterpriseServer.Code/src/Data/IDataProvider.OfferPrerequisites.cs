using System;
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;

namespace TalleRex.EnterpriseServer.Code.Data
{
    public partial interface IDataProvider
    {
        /// <summary>Fills offer.PrerequisiteOffers/PrerequisiteOffersIds with the parent offers O365OffersHierarchy lists for it
        /// (its OfferId as ChildOfferId), keeping only the prerequisite offer ids the filter accepts (no TalleRex.EnterpriseServer.DataBase procedure reads it).</summary>
        void AddPrerequisiteOffersToO365OfferNewCommerce(O365Offer offer, Func<string, bool> prerequisiteOfferFilter);

        /// <summary>Hosting plans whose quota "Mos.O.&lt;offerId&gt;" is not 0 (enabled or unlimited).</summary>
        HostingPlanInfo[] GetHostingPlansForO365Offer(string offerId);

        /// <summary>Stored O365UserLicenses rows counted per organization and SKU: all rows, and the rows with no resolvable
        /// offer. onlyWithRowsWithoutOffer keeps only the SKUs that have such rows.</summary>
        List<(int ItemId, Guid SkuId, string Name, int StoredRows, int StoredRowsWithoutOffer)> GetO365LicenseCountsByOrganization(bool onlyWithRowsWithoutOffer);
    }
}
