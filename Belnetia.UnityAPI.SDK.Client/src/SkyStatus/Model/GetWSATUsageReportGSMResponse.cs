/*
 * Holds the base report header plus a single UsageReportGSM_WSAT_GSM summary object.
 */
namespace Belnetia.UnityAPI.SDK.Client.SkyStatus.Model
{
    public class GetWSATUsageReportGSMResponse : UnityAPIResponse
    {
        public UsageReportGSM_ReportInfo ReportInfo { get; set; }

        public UsageReportGSM_WSAT_GSM GSM { get; set; }
    }
}
