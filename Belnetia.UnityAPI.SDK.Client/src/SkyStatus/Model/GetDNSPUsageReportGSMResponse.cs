/*
 * Typed reply of GetDNSPUsageReportGSMAsync: a ReportInfo section plus a GSM section.
 */
namespace Belnetia.UnityAPI.SDK.Client.SkyStatus.Model
{
    public class GetDNSPUsageReportGSMResponse : UnityAPIResponse
    {
        public UsageReportGSM_ReportInfo ReportInfo { get; set; }
        public UsageReportGSM_DNSP_GSM GSM { get; set; }
    }
}
