/*
 * Serves site collections one page at a time, and keeps the last paged result in a field. The
 * count method reads that field's total and makes no service call, so it must run after a page
 * request on the same instance.
 */
using System.Collections.Generic;

namespace TalleRex.Portal
{
	public class HostedSharePointSiteCollectionsHelper
	{
        private TalleRex.Providers.SharePoint.SharePointSiteCollectionListPaged result;

        public int GetSharePointSiteCollectionPagedCount(int packageId, int organizationId, string filterColumn, string filterValue)
        {
            return this.result.TotalRowCount;
        }

        public List<TalleRex.Providers.SharePoint.SharePointSiteCollection> GetSharePointSiteCollectionPaged(int packageId, int organizationId, string filterColumn, string filterValue,
            int maximumRows, int startRowIndex, string sortColumn)
        {
            // For example, "team" goes out as "team%"; an empty filter goes out unchanged.
            if (!string.IsNullOrEmpty(filterValue))
                filterValue = filterValue + '%';

            this.result = ES.Services.HostedSharePointServers.GetSiteCollectionsPaged(packageId, organizationId, filterColumn, filterValue, sortColumn, startRowIndex, maximumRows);

            return result.SiteCollections;
        }
    }
}
