/*
 * Pairs a site-level report header with the DNSP site entries; Sites is an IEnumerable and is null
 * until assigned.
 */
using System.Collections.Generic;

namespace Belnetia.UnityAPI.SDK.Client.SkyStatus.Model
{
    public class GetDNSPUsageReportGSMSitesResponse : UnityAPIResponse
    {
        public UsageReportGSM_ReportInfoSites ReportInfo { get; set; }

        public IEnumerable<UsageReportGSM_DNSP_SiteEntry> Sites { get; set; }
    }
}
