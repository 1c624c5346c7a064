/*
 * Uses the same site header type as the other sites responses, paired with WSAT site entries.
 */
using System.Collections.Generic;

namespace Belnetia.UnityAPI.SDK.Client.SkyStatus.Model
{
    public class GetWSATUsageReportGSMSitesResponse : UnityAPIResponse
    {
        public UsageReportGSM_ReportInfoSites ReportInfo { get; set; }

        public IEnumerable<UsageReportGSM_WSAT_SiteEntry> Sites { get; set; }
    }
}
