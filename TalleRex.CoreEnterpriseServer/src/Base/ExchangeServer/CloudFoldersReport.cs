/*
 * Three-level report model: a customer holds organizations, and each organization holds its cloud
 * folders. The DisplayName attributes from System.ComponentModel carry human-readable column
 * titles that readers of property metadata, such as TypeDescriptor, can use instead of property
 * names.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace TalleRex.CoreEnterpriseServer.Base.ExchangeServer
{
    public class CloudFoldersReport
    {
        [DisplayName("Customer Name")]
        public string CustomerName { get; set; }

        [DisplayName("Customer Email")]
        public string CustomerEmail { get; set; }

        public List<CloudFoldersReportItemOrganization> Organizations { get; set; }
    }

    public class CloudFoldersReportItemOrganization
    {
        [DisplayName("Organization Name")]
        public string OrganizationName { get; set; }

        public List<CloudFoldersReportItemFolder> CloudFolders { get; set; }
    }

    public class CloudFoldersReportItemFolder
    {
        [DisplayName("Folder Type")]
        public string Type { get; set; }

        [DisplayName("Folder Name")]
        public string Name { get; set; }
        
        [DisplayName("Folder Url")]
        public string Url { get; set; }
        
        [DisplayName("Folder DriveLetter")]
        public string DriveLetter { get; set; }
        
        /// <summary>
        /// By their titles, quota and size are in gigabytes and usage is a whole-number percentage.
        /// </summary>
        [DisplayName("Folder Quota (Gb)")]
        public decimal Quota { get; set; }
        
        [DisplayName("Folder Size (Gb)")]
        public decimal Size { get; set; }
        
        [DisplayName("Folder UsagePercentage")]
        public int UsagePercentage { get; set; }
        
        /// <summary>
        /// The over-quota flag, notification threshold and permission columns are strings, so they
        /// hold text ready to display rather than typed values.
        /// </summary>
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
