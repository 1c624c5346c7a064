/*
 * Sites header that adds Count and SiteKeyFilter but, unlike the endpoints header, no
 * ContinuationToken.
 */
namespace Belnetia.UnityAPI.SDK.Client.SkyStatus.Model
{
    public class UsageReportGSM_ReportInfoSites : UsageReportGSM_ReportInfo
    {
        public int Count { get; set; }
        public string SiteKeyFilter { get; set; }
    }
}
