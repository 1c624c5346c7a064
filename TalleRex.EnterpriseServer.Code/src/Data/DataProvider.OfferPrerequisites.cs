using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.Data.SqlClient;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;

namespace TalleRex.EnterpriseServer.Code.Data
{
    // No TalleRex.EnterpriseServer.DataBase procedure reads these, so they are parameterized SQL over TalleRex.EnterpriseServer.DataBase's tables
    // (O365OffersHierarchy, HostingPlans/HostingPlanQuotas/Quotas, O365UserLicenses).
    public partial class DataProvider
    {
        public void AddPrerequisiteOffersToO365OfferNewCommerce(O365Offer offer, Func<string, bool> prerequisiteOfferFilter)
        {
            if (offer == null)
            {
                return;
            }

            offer.PrerequisiteOffers ??= new List<O365Offer>();
            offer.PrerequisiteOffersIds ??= new List<string>();
            // O365OffersHierarchy(OfferId, ChildOfferId): the add-on is the child, its prerequisite the parent offer
            // (Migration3207/4218 clear it by ChildOfferId/OfferId alongside the offers).
            var table = FirstTable(SqlHelper.ExecuteDataset(ConnectionString, CommandType.Text,
                "SELECT DISTINCT OfferId FROM O365OffersHierarchy WHERE ChildOfferId = @OfferId",
                new SqlParameter("@OfferId", (object)offer.OfferId ?? DBNull.Value)));
            foreach (var parentId in table.Rows.Cast<DataRow>().Select(r => Convert.ToString(r["OfferId"])))
            {
                if (string.IsNullOrEmpty(parentId) || (prerequisiteOfferFilter != null && !prerequisiteOfferFilter(parentId))
                    || offer.PrerequisiteOffers.Exists(o => string.Equals(o.OfferId, parentId, StringComparison.OrdinalIgnoreCase)))
                {
                    continue;
                }

                var parent = ObjectUtils.FillObjectFromDataReader<O365Offer>(GetO365Offer(parentId));
                if (parent == null)
                {
                    continue;
                }

                offer.PrerequisiteOffers.Add(parent);
                if (!offer.PrerequisiteOffersIds.Contains(parentId, StringComparer.OrdinalIgnoreCase))
                {
                    offer.PrerequisiteOffersIds.Add(parentId);
                }
            }
        }

        public HostingPlanInfo[] GetHostingPlansForO365Offer(string offerId)
        {
            // The offer's seat quota is "Mos.O." + offerId (as GetO365OfferAddonsWithUsingQuotas reads it); 0 = not in the plan.
            var reader = SqlHelper.ExecuteReader(ConnectionString, CommandType.Text,
                "SELECT HP.* FROM HostingPlans AS HP WHERE HP.PlanID IN (SELECT HPQ.PlanID FROM HostingPlanQuotas AS HPQ " +
                "INNER JOIN Quotas AS Q ON Q.QuotaID = HPQ.QuotaID WHERE Q.QuotaName = @QuotaName AND HPQ.QuotaValue <> 0) ORDER BY HP.PlanName",
                new SqlParameter("@QuotaName", "Mos.O." + offerId));
            return ObjectUtils.CreateListFromDataReader<HostingPlanInfo>(reader).ToArray();
        }

        public List<(int ItemId, Guid SkuId, string Name, int StoredRows, int StoredRowsWithoutOffer)> GetO365LicenseCountsByOrganization(bool onlyWithRowsWithoutOffer)
        {
            // "Without offer" is Office365LicensesController.HasNoOffer: an empty or all-zero OfferId.
            var table = FirstTable(SqlHelper.ExecuteDataset(ConnectionString, CommandType.Text,
                "SELECT ItemID, SkuId, MAX(Name) AS Name, COUNT(*) AS StoredRows, " +
                "SUM(CASE WHEN ISNULL(OfferId, '') = '' OR OfferId = '00000000-0000-0000-0000-000000000000' THEN 1 ELSE 0 END) AS StoredRowsWithoutOffer " +
                "FROM O365UserLicenses GROUP BY ItemID, SkuId" +
                (onlyWithRowsWithoutOffer
                    ? " HAVING SUM(CASE WHEN ISNULL(OfferId, '') = '' OR OfferId = '00000000-0000-0000-0000-000000000000' THEN 1 ELSE 0 END) > 0"
                    : string.Empty)));
            return table.Rows.Cast<DataRow>()
                .Select(r => (Convert.ToInt32(r["ItemID"]), (Guid)r["SkuId"], r["Name"] as string,
                    Convert.ToInt32(r["StoredRows"]), Convert.ToInt32(r["StoredRowsWithoutOffer"])))
                .ToList();
        }
    }
}
