/*
 * Holds one spreadsheet row of the cloud folders report: customer, organization and folder values,
 * each as a property whose DisplayName attribute carries its header text.
 * CloudFoldersReportManager fills these rows and maps them into dictionaries. It also maps an
 * empty instance, and the column set comes from that.
 */
using System.ComponentModel;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline.Managers
{
    public class CloudFoldersExcelReport
    {
        [DisplayName("Customer Name")]
        public string CustomerName { get; set; }

        [DisplayName("Customer Email")]
        public string CustomerEmail { get; set; }

        [DisplayName("Organization Name")]
        public string OrganizationName { get; set; }

        [DisplayName("Folder Type")]
        public string Type { get; set; }

        [DisplayName("Folder Name")]
        public string Name { get; set; }

        [DisplayName("Folder Url")]
        public string Url { get; set; }

        [DisplayName("Folder DriveLetter")]
        public string DriveLetter { get; set; }

        [DisplayName("Folder Quota (Gb)")]
        public string Quota { get; set; }

        [DisplayName("Folder Size (Gb)")]
        public string Size { get; set; }

        /// <summary>
        /// This is the only non-string property, so the manager copies the folder's usage
        /// percentage as a number, while Quota and Size arrive here already turned into
        /// invariant-culture text.
        /// </summary>
        [DisplayName("Folder UsagePercentage")]
        public int UsagePercentage { get; set; }

        [DisplayName("Folder Over Quota")]
        public string OverQuota { get; set; }
        
        [DisplayName("Quota Type")]
        public string QuotaType { get; set; }

        [DisplayName("Administrator Email")]
        public string AdministratorEmail { get; set; }

        [DisplayName("Generate notifications when usage reaches (%)")]
        public string GenerateNotification { get; set; }

        [DisplayName("Permission Read")]
        public string PermissionRead { get; set; }

        [DisplayName("Permission Read/Write")]
        public string PermissionReadWrite { get; set; }
    }
}
