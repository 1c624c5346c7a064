using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Code.SharePointOnline.StorageMonitor
{
    /// <summary>
    /// In-memory carrier of one tenant's usage through a monitoring run — one instance covers all
    /// organizations sharing the tenant.
    /// </summary>
    public class SharePointOnlineStorageItem
    {
        public Guid TenantId { get; set; }

        /// <summary>
        /// Comma-separated names of every organization on the tenant, in the order the collector
        /// reached them.
        /// </summary>
        public string OrganizationNames { get; set; }

        /// <summary>
        /// Set only once both a positive quota and at least one site were received; every usage
        /// figure is meaningless while false.
        /// </summary>
        public bool DataAvailable { get; set; }

        /// <summary>
        /// Total SharePoint Online disk space allocated across all tenant sites, in GB.
        /// </summary>
        public double UsageSizeGb { get; set; }

        /// <summary>
        /// SharePoint Online tenant storage quota, in GB.
        /// </summary>
        public double LimitSizeGb { get; set; }

        /// <summary>
        /// Example: 900 GB used of a 1000 GB limit gives 90. Returns 0 without data, so callers
        /// must check DataAvailable before comparing against a threshold.
        /// </summary>
        public double UsagePercent => DataAvailable ? UsageSizeGb / LimitSizeGb * 100 : 0;

        public string ConnectWiseCompanyId { get; set; }

        /// <summary>
        /// Whether <see cref="ConnectWiseCompanyId"/> has already been resolved, so a tenant
        /// without a mapping is not re-queried on every row.
        /// </summary>
        public bool ConnectWiseCompanyIdResolved { get; set; }

        /// <summary>
        /// Null means no opportunity is linked, and the report cell is then left empty.
        /// </summary>
        public int? OpportunityId { get; set; }

        public string OpportunityStatus { get; set; }

        public string OpportunitySalesRep { get; set; }

        /// <summary>
        /// Highlights the report row in red, as the Delinquent Organizations report does for
        /// closed-lost deals.
        /// </summary>
        public bool OpportunityIsLost { get; set; }

        /// <summary>
        /// Null means no ticket, and the report cell is then left empty.
        /// </summary>
        public int? CwTicketId { get; set; }

        public string CwTicketCreatedDate { get; set; }

        public string CwTicketStatus { get; set; }

        public string CwTicketResolvedDate { get; set; }

        /// <summary>
        /// Whether the ticket this tenant writes to is still open — the item then appears in the
        /// report even when usage has dropped below the notification threshold again, so nothing
        /// vanishes with an open ticket unexplained.
        /// </summary>
        public bool HasOpenTicket { get; set; }

        /// <summary>
        /// Organizations sharing the tenant.
        /// </summary>
        public List<SharePointOnlineStorageOrganization> Organizations { get; } = new();
    }
}
