/*
 * Endpoints header that adds Count, ContinuationToken and SiteKeyFilter to the base report info.
 */
namespace Belnetia.UnityAPI.SDK.Client.SkyStatus.Model
{
    public class UsageReportGSM_ReportInfoEndpoints : UsageReportGSM_ReportInfo
    {
        public int Count { get; set; }
        public string ContinuationToken { get; set; }
        public string SiteKeyFilter { get; set; }
    }
}
