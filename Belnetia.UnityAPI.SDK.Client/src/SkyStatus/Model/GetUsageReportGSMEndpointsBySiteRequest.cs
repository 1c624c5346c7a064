/*
 * GetUsageReportGSMEndpointsRequest plus a [Required] KeyCode; GSMKey and KeyCode must both be
 * non-empty to pass DataAnnotations validation, and ContinuationToken stays optional.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Belnetia.UnityAPI.SDK.Client.SkyStatus.Model
{
    public class GetUsageReportGSMEndpointsBySiteRequest
    {
        [Required]
        public string GSMKey { get; set; }

        [Required]
        public string KeyCode { get; set; }

        public string ReportType { get; set; }

        public DateTime? EffectiveDate { get; set; }

        public string ContinuationToken { get; set; }
    }
}
