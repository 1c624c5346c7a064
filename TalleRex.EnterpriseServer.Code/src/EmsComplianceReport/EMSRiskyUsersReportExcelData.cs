/*
 * Flat spreadsheet row for one risky user, with display strings for the risk state, level, detail,
 * status and processing state.
 */
using System;

namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport
{
    public class EMSRiskyUsersReportExcelData
    {
        public string CustomerUsername { get; set; }
        public string CustomerName { get; set; }
        public string OrganizationName { get; set; }
        public string UserDisplayName { get; set; }
        public string UserPrincipalName { get; set; }
        public string RiskState { get; set; }
        public string RiskLevel { get; set; }
        public string RiskDetail { get; set; }
        public string RiskLastUpdated { get; set; }
        public string RiskStatus { get; set; }
        public string RiskProcessingState { get; set; }
        /// <summary>
        /// Raw timestamp behind the RiskLastUpdated text. It is DateTime.MinValue if never set.
        /// </summary>
        public DateTime RiskLastUpdatedDateTime { get; set; }
    }
}
