/*
 * Flat spreadsheet row for one security recommendation. Customer and organization columns come
 * first, then the recommendation and ticket fields as display strings.
 */
namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport
{
    public class EMSSecurityRecommendationsReportExcelData
    {
        public string CustomerUsername { get; set; }
        public string CustomerName { get; set; }
        public string OrganizationName { get; set; }
        public string SecurityRecommendation { get; set; }
        public string Weaknesses { get; set; }
        public string RecommendationCategory { get; set; }
        public string RelatedComponent { get; set; }
        public string VendorName { get; set; }
        /// <summary>
        /// Yes/no facts such as exploit, known threats and associated alerts are stored as text
        /// cells.
        /// </summary>
        public string HasExploit { get; set; }
        public string HasKnownThreats { get; set; }
        public string HasAssociatedAlerts { get; set; }
        /// <summary>
        /// Machine counts are stored as text, so ordering on them follows text order, not numeric
        /// order.
        /// </summary>
        public string ExposedMachines { get; set; }
        public string TotalMachines { get; set; }
        public string Status { get; set; }
        public string RemediationType { get; set; }
        public string ExposureScoreImpact { get; set; }
        public string ConfigurationScoreImpact { get; set; }
        /// <summary>
        /// The only non-string column. It keeps the severity band as the enum, so comparisons on it
        /// use the band value rather than display text.
        /// </summary>
        public EMSSecurityRecommendationSeverityEnum SeverityNotFormatted { get; set; }
        public string ConnectWiseTicketNumber { get; set; }
        public string ConnectWiseTicketStatus { get; set; }
    }
}
