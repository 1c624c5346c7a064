/*
 * Pages SharePoint Online site collections and caches the full paged result, so the count method
 * can return its total without a second call. It also derives a tenant's SharePoint Online root
 * URL from a user name.
 */
using System.Linq;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline;

namespace TalleRex.Portal
{
	public class SharePointOnlineSiteCollectionsHelper
	{
        private SharePointOnlineSiteCollectionListPaged result;

        private static readonly string sharepointOnlineUrlTemplate = "https://{0}.sharepoint.com";
        private static readonly string microsoftDomainTemplate = ".onmicrosoft.com";

        /// <summary>
        /// Reads the cached result, so it needs a prior page call on this instance.
        /// </summary>
        public int GetSharePointSiteCollectionPagedCount(int packageId, int organizationId, string filterColumn, string filterValue)
        {
            return this.result.TotalRowCount;
        }

        public SharePointOnlineSiteCollectionListPaged GetSharePointSiteCollectionPaged(int packageId, int organizationId, string filterColumn, string filterValue,
            int maximumRows, int startRowIndex, string sortColumn)
        {
            if (!string.IsNullOrEmpty(filterValue))
                filterValue = filterValue + '%';

            this.result = ES.Services.SharePointOnline.GetSharePointOnlineSiteCollectionsPaged(packageId, organizationId, filterColumn, filterValue, sortColumn, startRowIndex, maximumRows);

            return this.result;
        }

        public static string GetSharepointOnlineUrl(string spUserName)
        {
            string siteCollectionUrlSegment = spUserName.Split(new char[] { '@' }).Last().Replace(microsoftDomainTemplate, "");

            return string.Format(sharepointOnlineUrlTemplate, siteCollectionUrlSegment);
        }
    }
}
