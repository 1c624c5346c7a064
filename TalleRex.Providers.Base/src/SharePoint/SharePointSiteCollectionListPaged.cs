using System;
using System.Collections.Generic;

namespace TalleRex.Providers.SharePoint
{
    /// <summary>
    /// One page of an organization's hosted SharePoint site collections and the count of all that match the filter
    /// (IHostedSharePointServerController.GetSiteCollectionsPaged; the portal's site-collections grid reads both).
    /// </summary>
    [Serializable]
    public class SharePointSiteCollectionListPaged
    {
        public int TotalRowCount { get; set; }
        public List<SharePointSiteCollection> SiteCollections { get; set; }
    }

    /// <summary>
    /// The same page for SharePoint Enterprise site collections (IHostedSharePointServerEntController).
    /// </summary>
    [Serializable]
    public class SharePointEnterpriseSiteCollectionListPaged
    {
        public int TotalRowCount { get; set; }
        public List<SharePointEnterpriseSiteCollection> SiteCollections { get; set; }
    }
}
