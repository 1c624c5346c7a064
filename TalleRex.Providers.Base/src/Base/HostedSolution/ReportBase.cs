using System;
using System.Collections.Generic;

// The common parts of the enterprise server's organization reports, which the report controller
// fills and reads.
namespace TalleRex.Providers.Base.HostedSolution
{
    /// <summary>A report: its rows.</summary>
    [Serializable]
    public class BaseReport<T>
    {
        public List<T> Items { get; set; } = new List<T>();
    }

    /// <summary>The customer, hosting space and organization a report row belongs to.</summary>
    [Serializable]
    public class BaseStatistics
    {
        public string HostingSpace { get; set; }

        public DateTime HostingSpaceCreated { get; set; }

        public string OrganizationID { get; set; }

        public string OrganizationName { get; set; }

        public DateTime OrganizationCreated { get; set; }

        public string ServiceLevelName { get; set; }

        public string CustomerName { get; set; }

        public DateTime CustomerCreated { get; set; }

        public string ResellerName { get; set; }

        public string TopResellerName { get; set; }

        public bool SnapshotReportEnabled { get; set; }

        public string SnapshotReportRecipients { get; set; }

        public int SnapshotReportMonthDay { get; set; }
    }

    /// <summary>An allowance and its use; Assigned is -1 when unlimited.</summary>
    [Serializable]
    public class Quota
    {
        public int Assigned { get; set; }

        public int Used { get; set; }
    }

    /// <summary>A Microsoft 365 license offer in a report row, with its quota.</summary>
    [Serializable]
    public class Office365LicenseOffer
    {
        public string Description { get; set; }

        public Quota Quota { get; } = new Quota();
    }
}
