/*
 * Flat row for an incidents spreadsheet. The first three columns identify the customer and
 * organization, and the rest mirror one incident and its ticket. Every field is a string,
 * including times, counts, lists and the ticket number, so values must be formatted as text before
 * they are stored here.
 */
namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport
{
    public class EMSIncidentsReportExcelData
    {
        public string CustomerUsername { get; set; }
        public string CustomerName { get; set; }
        public string OrganizationName { get; set; }
        public string IncidentName { get; set; }
        public string IncidentId { get; set; }
        /// <summary>
        /// Tags and the other list-like columns are single strings, so several values must be
        /// joined into one cell.
        /// </summary>
        public string Tags { get; set; }
        public string Severity { get; set; }
        public string InvestigationState { get; set; }
        public string Categories { get; set; }
        public string ImpactedAssets { get; set; }
        public string ActiveAlerts { get; set; }
        public string ServiceSources { get; set; }
        public string DetectionSources { get; set; }
        public string FirstActivity { get; set; }
        public string LastActivity { get; set; }
        public string Status { get; set; }
        public string AssignedTo { get; set; }
        public string Classification { get; set; }
        public string Determination { get; set; }
        /// <summary>
        /// Text form of a ticket number, which is a nullable int on the incident type.
        /// </summary>
        public string ConnectWiseTicketNumber { get; set; }
        public string ConnectWiseTicketStatus { get; set; }
        public string ConnectWiseTicketResources { get; set; }
    }
}
