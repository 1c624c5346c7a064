/*
 * Query for the endpoint usage report; GSMKey is the only [Required] field, and ReportType,
 * EffectiveDate and ContinuationToken can be left null.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Belnetia.UnityAPI.SDK.Client.SkyStatus.Model
{
    public class GetUsageReportGSMEndpointsRequest
    {
        [Required]
        public string GSMKey { get; set; }

        public string ReportType { get; set; }

        public DateTime? EffectiveDate { get; set; }

        public string ContinuationToken { get; set; }
    }
}
