/*
 * Query for the WSAT usage report, shaped like GetUsageReportGSMRequest: GSMKey is [Required],
 * while ReportType and EffectiveDate are optional.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Belnetia.UnityAPI.SDK.Client.SkyStatus.Model
{
    public class GetWSATUsageReportGSMRequest
    {
        [Required]
        public string GSMKey { get; set; }

        public string ReportType { get; set; }

        public DateTime? EffectiveDate { get; set; }
    }
}
