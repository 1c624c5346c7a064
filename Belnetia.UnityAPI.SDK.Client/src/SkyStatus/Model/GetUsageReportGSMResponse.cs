/*
 * Holds the base report header plus a single GSM summary object rather than a list.
 */
namespace Belnetia.UnityAPI.SDK.Client.SkyStatus.Model
{
    public class GetUsageReportGSMResponse : UnityAPIResponse
    {
        public UsageReportGSM_ReportInfo ReportInfo { get; set; }

        public UsageReportGSM_GSM GSM { get; set; }
    }
}
