using System;
using System.Collections.Generic;

// The enterprise solution statistics report and the web site pointers report rows, which TalleRex.EnterpriseServer.Code's ReportController
// fills and reads.
namespace TalleRex.Providers.Base.HostedSolution
{
    /// <summary>The users, SharePoint and organization sections of the enterprise solution statistics report.</summary>
    [Serializable]
    public class EnterpriseSolutionStatisticsReport
    {
        public List<TalleRex.Providers.HostedSolution.OrganizationUsersReport> UsersReportData { get; set; } =
            new List<TalleRex.Providers.HostedSolution.OrganizationUsersReport>();

        public SharePointStatisticsReport SharePointReport { get; set; } = new SharePointStatisticsReport();

        public OrganizationStatisticsReport OrganizationReport { get; set; } = new OrganizationStatisticsReport();
    }

    /// <summary>One row per site collection.</summary>
    [Serializable]
    public class SharePointStatisticsReport : BaseReport<SharePointStatistics>
    {
    }

    /// <summary>A site collection of an organization; quota and size as the SharePoint server gives them.</summary>
    [Serializable]
    public class SharePointStatistics : BaseStatistics
    {
        public string SiteCollectionUrl { get; set; }

        public string SiteCollectionOwner { get; set; }

        public long SiteCollectionQuota { get; set; }

        public DateTime SiteCollectionCreated { get; set; }

        public long SiteCollectionSize { get; set; }
    }

    /// <summary>A web site's pointer: the address it should resolve to, the one it does, and whether they agree.</summary>
    [Serializable]
    public class CheckWebsitePointersReportData
    {
        public string CustomerName { get; set; }

        public string SiteName { get; set; }

        public string PublicServerAddress { get; set; }

        public string CurrentAddress { get; set; }

        public bool isGood { get; set; }
    }
}
