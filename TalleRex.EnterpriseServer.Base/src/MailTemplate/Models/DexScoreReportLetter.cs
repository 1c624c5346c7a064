/*
 * Mail model for a monthly score report: device totals, a count and a percentage for each of the
 * healthy, caution, degraded and critical bands, and the average score. Every value is a string,
 * so numbers must arrive already formatted.
 */
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class DexScoreReportLetter : StatementModel
    {
        public string ReportMonth { get; set; }
        public string TotalDevices { get; set; }
        public string DevicesWithScore { get; set; }
        public string Healthy { get; set; }
        public string HealthyPct { get; set; }
        public string Caution { get; set; }
        public string CautionPct { get; set; }
        public string Degraded { get; set; }
        public string DegradedPct { get; set; }
        public string Critical { get; set; }
        public string CriticalPct { get; set; }
        public string AvgScore { get; set; }
    }
}
