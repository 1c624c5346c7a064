/*
 * GetDNSPUsageReportGSMSitesRequest plus a required KeyCode; DataAnnotations validation fails when
 * either GSMKey or KeyCode is null, empty or whitespace.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Belnetia.UnityAPI.SDK.Client.SkyStatus.Model
{
    public class GetDNSPUsageReportGSMSitesBySiteRequest
    {
        [Required]
        public string GSMKey { get; set; }

        [Required]
        public string KeyCode { get; set; }

        public string ReportType { get; set; }

        public DateTime? EffectiveDate { get; set; }
    }
}
