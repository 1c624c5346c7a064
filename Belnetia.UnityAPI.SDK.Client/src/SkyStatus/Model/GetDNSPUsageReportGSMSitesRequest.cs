/*
 * Query for the DNSP GSM sites report; only GSMKey is [Required], and EffectiveDate stays null
 * when not set.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Belnetia.UnityAPI.SDK.Client.SkyStatus.Model
{
    public class GetDNSPUsageReportGSMSitesRequest
    {
        [Required]
        public string GSMKey { get; set; }

        public string ReportType { get; set; }

        public DateTime? EffectiveDate { get; set; }
    }
}
