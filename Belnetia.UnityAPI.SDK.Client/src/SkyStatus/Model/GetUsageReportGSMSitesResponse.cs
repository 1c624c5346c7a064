/*
 * Pairs a site-level header, which has Count and SiteKeyFilter, with the plain site entries.
 */
using System.Collections.Generic;

namespace Belnetia.UnityAPI.SDK.Client.SkyStatus.Model
{
    public class GetUsageReportGSMSitesResponse : UnityAPIResponse
    {
        public UsageReportGSM_ReportInfoSites ReportInfo { get; set; }

        public IEnumerable<UsageReportGSM_SiteEntry> Sites { get; set; }
    }
}
