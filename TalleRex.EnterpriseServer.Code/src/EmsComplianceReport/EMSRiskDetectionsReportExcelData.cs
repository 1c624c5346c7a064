/*
 * Flat spreadsheet row for one risk detection. Customer and organization columns come first, then
 * the detection fields as display strings, plus one typed timestamp.
 */
using System;

namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport
{
    public class EMSRiskDetectionsReportExcelData
    {
        public string CustomerUsername { get; set; }
        public string CustomerName { get; set; }
        public string OrganizationName { get; set; }
        public string DetectionTime { get; set; }
        public string ActivityTime { get; set; }
        public string DetectionLastUpdated { get; set; }
        public string UserDisplayName { get; set; }
        public string UserPrincipalName { get; set; }
        public string IPAddress { get; set; }
        public string Location { get; set; }
        public string DetectionType { get; set; }
        public string DetectionTiming { get; set; }
        public string Activity { get; set; }
        public string Source { get; set; }
        public string RiskState { get; set; }
        public string RiskLevel { get; set; }
        public string TokenIssuerType { get; set; }
        public string RequestId { get; set; }
        public string CorrelationId { get; set; }
        public string RiskDetail { get; set; }
        /// <summary>
        /// The only typed field. It holds the same moment as DetectionTime, so ordering by it
        /// follows real time, while ordering by the string would follow text. It defaults to
        /// DateTime.MinValue if never set.
        /// </summary>
        public DateTime DetectionTimeDateTime { get; set; }
    }
}
