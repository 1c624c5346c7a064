/*
 * Holds one flat row of plain strings, combining customer, organization and user fields with the
 * sync status and error, for tabular export.
 */
namespace TalleRex.EnterpriseServer.Code.Google.Models
{
    public class GoogleDomainSharedContactsSyncTaskReportDataExcel
    {
        public string CustomerUsername { get; set; }
        public string CustomerName { get; set; }
        public string OrganizationName { get; set; }

        public string PrimaryEmailAddress { get; set; }
        public string FullName { get; set; }
        public string MobileNumber { get; set; }
        public string Location { get; set; }

        public string Status { get; set; }
        public string ErrorMessage { get; set; }
    }
}
