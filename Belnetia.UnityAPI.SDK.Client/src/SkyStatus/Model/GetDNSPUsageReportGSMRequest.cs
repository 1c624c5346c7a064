/*
 * Input to GetDNSPUsageReportGSMAsync: GSMKey builds the path, and the optional ReportType and
 * EffectiveDate become query parameters.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Belnetia.UnityAPI.SDK.Client.SkyStatus.Model
{
    public class GetDNSPUsageReportGSMRequest
    {
        [Required]
        public string GSMKey { get; set; }
        public string ReportType { get; set; }
        public DateTime? EffectiveDate { get; set; }
    }
}
