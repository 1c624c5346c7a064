/*
 * Serves enterprise site collections one page at a time: the page method queries the service and
 * keeps the whole paged result in a field, and the count method returns that field's total instead
 * of querying again. A count request must therefore follow a page request on the same instance.
 */
using System.Collections.Generic;

namespace TalleRex.Portal
{
	public class HostedSharePointEnterpriseSiteCollectionsHelper
	{
        private TalleRex.Providers.SharePoint.SharePointEnterpriseSiteCollectionListPaged result;

        public int GetSharePointEnterpriseSiteCollectionPagedCount(int packageId, int organizationId, string filterColumn, string filterValue)
        {
            return this.result.TotalRowCount;
        }

        public List<TalleRex.Providers.SharePoint.SharePointEnterpriseSiteCollection> GetSharePointEnterpriseSiteCollectionPaged(int packageId, int organizationId, string filterColumn, string filterValue,
            int maximumRows, int startRowIndex, string sortColumn)
        {
            // A non-empty filter gets a trailing '%', so "site" is sent as "site%"; a null or
            // empty filter is passed unchanged.
            if (!string.IsNullOrEmpty(filterValue))
                filterValue = filterValue + '%';

            this.result = ES.Services.HostedSharePointServersEnt.Enterprise_GetSiteCollectionsPaged(packageId, organizationId, filterColumn, filterValue, sortColumn, startRowIndex, maximumRows);

            return result.SiteCollections;
        }
    }
}
