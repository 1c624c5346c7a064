using TalleRex.Base.BaseProxy.Base;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.Providers.Base.MicrosoftOnlineServices.SharePointOnline;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The form in which the portal's SharePointOnlineSiteCollectionsHelper pages the site collections: filter, sort
    /// column and rows one by one, sent as the paged call's DataQueryOptions (the page the start row falls in).
    /// </summary>
    public partial class esSharePointOnline : ServiceProxy
    {
        public SharePointOnlineSiteCollectionListPaged GetSharePointOnlineSiteCollectionsPaged(int packageId, int organizationId, string filterColumn,
            string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            return GetSharePointOnlineSiteCollectionsPaged(packageId, organizationId, new DataQueryOptions
            {
                FilterColumn = filterColumn,
                FilterValue = filterValue,
                OrderBy = sortColumn,
                PageSize = maximumRows,
                PageIndex = maximumRows > 0 ? startRow / maximumRows : 0
            });
        }
    }
}
