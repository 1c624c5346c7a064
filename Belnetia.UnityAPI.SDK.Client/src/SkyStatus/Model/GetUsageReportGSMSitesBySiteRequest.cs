/*
 * GetUsageReportGSMSitesRequest with an extra [Required] KeyCode; unlike the endpoints by-site
 * request, it has no ContinuationToken.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Belnetia.UnityAPI.SDK.Client.SkyStatus.Model
{
    public class GetUsageReportGSMSitesBySiteRequest
    {
        [Required]
        public string GSMKey { get; set; }

        [Required]
        public string KeyCode { get; set; }

        public string ReportType { get; set; }

        public DateTime? EffectiveDate { get; set; }
    }
}
