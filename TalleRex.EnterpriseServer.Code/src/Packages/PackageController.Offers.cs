using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Packages;

namespace TalleRex.EnterpriseServer.Code.Packages
{
    /// <summary>
    /// Microsoft 365 offers of plans and spaces: the quotas 60000-69999 named Mos.O.&lt;OfferId&gt; (GetHostingPlanQuotas joins
    /// them with O365Offers, GetPackageQuotas lists them unless excludeMSOQuotas), split from the other quotas of the
    /// same results (table one: resource groups, table two: quotas).
    /// </summary>
    public partial class PackageController
    {
        private const int OfferQuotaIdMin = 60000;
        private const int OfferQuotaIdMax = 69999;

        public Task<PagedData<DataSetQuotaValue>> GetHostingPlanOffers(int packageId, int planId, int serverId, bool? isO365Addon, int pageSize,
            int pageIndex, string searchInput, string searchColumn)
        {
            List<DataSetQuotaValue> offers = ReadQuotaValues(GetHostingPlanQuotas(packageId, planId, serverId)).Where(IsOffer).ToList();
            return Task.FromResult(PageOffers(offers, isO365Addon, pageSize, pageIndex, searchInput, searchColumn));
        }

        public Task<List<DataSetQuotaGroup>> GetHostingPlanQuotasWithoutOffers(int packageId, int planId, int serverId)
        {
            return Task.FromResult(ReadQuotaGroupsWithoutOffers(GetHostingPlanQuotas(packageId, planId, serverId)));
        }

        // The offers the plan gives a value to (a quota value of 0 leaves the offer out of the plan).
        public Task<List<HostingPlanQuotaInfo>> GetSelectedHostingPlanOffers(int packageId, int planId, int serverId)
        {
            return Task.FromResult(ReadQuotaValues(GetHostingPlanQuotas(packageId, planId, serverId))
                .Where(q => IsOffer(q) && q.QuotaValue != 0)
                .Select(q => new HostingPlanQuotaInfo { QuotaId = q.QuotaId, QuotaValue = q.QuotaValue })
                .ToList());
        }

        public Task<List<HostingPlanQuotaInfo>> GetSelectedPackageOffers(int packageId)
        {
            return Task.FromResult(GetPackageOfferValues(packageId)
                .Where(q => q.QuotaValue != 0)
                .Select(q => new HostingPlanQuotaInfo { QuotaId = q.QuotaId, QuotaValue = q.QuotaValue })
                .ToList());
        }

        public Task<List<DataSetQuotaGroup>> GetPackageQuotasWithoutOffers(int packageId)
        {
            return Task.FromResult(ReadQuotaGroupsWithoutOffers(GetPackageQuotas(packageId, false, false)));
        }

        public Task<PagedData<DataSetQuotaValue>> GetPackageOffers(int packageId, bool isO365Addon, int pageSize, int pageIndex, string searchInput,
            string searchColumn)
        {
            return Task.FromResult(PageOffers(GetPackageOfferValues(packageId), isO365Addon, pageSize, pageIndex, searchInput, searchColumn));
        }

        /// <summary>
        /// The space's offer quotas with the space's values; the offer's add-on flag, unit type and name come from its
        /// plan's quota rows (GetPackageQuotas does not join O365Offers).
        /// </summary>
        private List<DataSetQuotaValue> GetPackageOfferValues(int packageId)
        {
            List<DataSetQuotaValue> offers = ReadQuotaValues(GetPackageQuotas(packageId, false, false)).Where(IsOffer).ToList();
            PackageInfo package = GetPackage(packageId);
            if (package == null)
            {
                return offers;
            }

            Dictionary<int, DataSetQuotaValue> planOffers = ReadQuotaValues(GetHostingPlanQuotas(packageId, package.PlanId, 0))
                .Where(IsOffer).GroupBy(q => q.QuotaId).ToDictionary(g => g.Key, g => g.First());
            foreach (DataSetQuotaValue offer in offers)
            {
                if (planOffers.TryGetValue(offer.QuotaId, out DataSetQuotaValue planOffer))
                {
                    offer.OfferId = planOffer.OfferId;
                    offer.DisplayName = planOffer.DisplayName;
                    offer.IsO365Addon = planOffer.IsO365Addon;
                    offer.O365UnitType = planOffer.O365UnitType;
                }
            }

            return offers;
        }

        private static bool IsOffer(DataSetQuotaValue quota)
        {
            return quota.QuotaId >= OfferQuotaIdMin && quota.QuotaId <= OfferQuotaIdMax;
        }

        // searchColumn names a property of the row (QuotaName, QuotaDescription, OfferId, DisplayName); an unknown one
        // searches the description.
        private static PagedData<DataSetQuotaValue> PageOffers(List<DataSetQuotaValue> offers, bool? isO365Addon, int pageSize, int pageIndex,
            string searchInput, string searchColumn)
        {
            IEnumerable<DataSetQuotaValue> query = offers;
            if (isO365Addon.HasValue)
            {
                query = query.Where(q => q.IsO365Addon == isO365Addon.Value);
            }

            if (!string.IsNullOrWhiteSpace(searchInput))
            {
                Func<DataSetQuotaValue, string> column = (searchColumn ?? string.Empty).ToLowerInvariant() switch
                {
                    "quotaname" => q => q.QuotaName,
                    "offerid" => q => q.OfferId,
                    "displayname" => q => q.DisplayName,
                    _ => q => q.QuotaDescription
                };
                query = query.Where(q => (column(q) ?? string.Empty).Contains(searchInput, StringComparison.OrdinalIgnoreCase));
            }

            List<DataSetQuotaValue> rows = query.ToList();
            IEnumerable<DataSetQuotaValue> page = pageSize > 0 ? rows.Skip(Math.Max(pageIndex, 0) * pageSize).Take(pageSize) : rows;
            return new PagedData<DataSetQuotaValue> { Total = rows.Count, Data = page.ToArray(), Page = pageIndex, PageSize = pageSize };
        }

        private static List<DataSetQuotaGroup> ReadQuotaGroupsWithoutOffers(DataSet ds)
        {
            List<DataSetQuotaValue> quotas = ReadQuotaValues(ds).Where(q => !IsOffer(q)).ToList();
            if (ds == null || ds.Tables.Count == 0)
            {
                return new List<DataSetQuotaGroup>();
            }

            return ds.Tables[0].Rows.Cast<DataRow>()
                .Select(row => new DataSetQuotaGroup
                {
                    GroupId = ReadInt(row, "GroupID"),
                    GroupName = ReadString(row, "GroupName")
                })
                .Select(group =>
                {
                    group.Quotas = quotas.Where(q => q.GroupId == group.GroupId).ToList();
                    return group;
                })
                .ToList();
        }

        private static IEnumerable<DataSetQuotaValue> ReadQuotaValues(DataSet ds)
        {
            if (ds == null || ds.Tables.Count < 2)
            {
                return Enumerable.Empty<DataSetQuotaValue>();
            }

            return ds.Tables[1].Rows.Cast<DataRow>().Select(row => new DataSetQuotaValue
            {
                QuotaId = ReadInt(row, "QuotaID"),
                GroupId = ReadInt(row, "GroupID"),
                QuotaName = ReadString(row, "QuotaName"),
                QuotaDescription = ReadString(row, "QuotaDescription"),
                QuotaTypeId = ReadInt(row, "QuotaTypeID"),
                QuotaValue = ReadInt(row, "QuotaValue"),
                ParentQuotaValue = ReadInt(row, "ParentQuotaValue"),
                OfferId = ReadString(row, "OfferId"),
                DisplayName = ReadString(row, "DisplayName"),
                IsO365Addon = row.Table.Columns.Contains("IsO365Addon") && row["IsO365Addon"] != DBNull.Value && Convert.ToBoolean(row["IsO365Addon"]),
                O365UnitType = ReadString(row, "O365UnitType")
            });
        }

        private static int ReadInt(DataRow row, string column)
        {
            return row.Table.Columns.Contains(column) && row[column] != DBNull.Value ? Convert.ToInt32(row[column]) : 0;
        }

        private static string ReadString(DataRow row, string column)
        {
            return row.Table.Columns.Contains(column) && row[column] != DBNull.Value ? Convert.ToString(row[column]) : null;
        }
    }
}
