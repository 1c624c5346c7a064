/*
 * Query for the WSAT sites report; only GSMKey is [Required], and the nullable EffectiveDate can
 * stay unset.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Belnetia.UnityAPI.SDK.Client.SkyStatus.Model
{
    public class GetWSATUsageReportGSMSitesRequest
    {
        [Required]
        public string GSMKey { get; set; }

        public string ReportType { get; set; }

        public DateTime? EffectiveDate { get; set; }
    }
}
