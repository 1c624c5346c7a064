/*
 * Three nested report models: a customer holds a list of organizations, and each organization
 * holds a list of cloud folders with quota, usage, permission and notification details.
 * DisplayName attributes give column captions to anything that reads System.ComponentModel
 * metadata. Properties without one, such as Organizations, CloudFolders and SizeUnits, fall back
 * to their property names there.
 */
using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.ExchangeServer
{
    public class CloudFoldersReport
    {
        #region Constructors

        /// <summary>
        /// The constructor is empty, so Organizations, like CloudFolders further down, stays null
        /// until a caller assigns a list.
        /// </summary>
        public CloudFoldersReport()
        {}

        #endregion

        [global::System.ComponentModel.DisplayName("Customer Name")]
        public string CustomerName { get; set; }

        [global::System.ComponentModel.DisplayName("Customer Email")]
        public string CustomerEmail { get; set; }

        public List<CloudFoldersReportItemOrganization> Organizations { get; set; }

        
    }

    public class CloudFoldersReportItemOrganization
    {

        [global::System.ComponentModel.DisplayName("Organization Name")]
        public string OrganizationName { get; set; }

        public List<CloudFoldersReportItemFolder> CloudFolders { get; set; }

    }

    public class CloudFoldersReportItemFolder 
    {
        [global::System.ComponentModel.DisplayName("Folder Type")]
        public string Type { get; set; }

        [global::System.ComponentModel.DisplayName("Folder Name")]
        public string Name { get; set; }
        
        [global::System.ComponentModel.DisplayName("Folder Url")]
        public string Url { get; set; }

        [global::System.ComponentModel.DisplayName("Folder DriveLetter")]
        public string DriveLetter { get; set; }
                
        /// <summary>
        /// Quota and Size are decimals whose captions say gigabytes. Nothing here converts them, so
        /// callers must supply values already in that unit.
        /// </summary>
        [global::System.ComponentModel.DisplayName("Folder Quota (Gb)")]
        public decimal Quota { get; set; }
                
        [global::System.ComponentModel.DisplayName("Folder Size (Gb)")]
        public decimal Size { get; set; }

        public string SizeUnits { get; set; }
        
        /// <summary>
        /// Whole-number percentage, so a caller must round fractional usage before setting it; for
        /// example, 12.6 of 20 is 63.
        /// </summary>
        [global::System.ComponentModel.DisplayName("Folder UsagePercentage")]
        public int UsagePercentage { get; set; }
        
        [global::System.ComponentModel.DisplayName("Folder Over Quota")]
        public string OverQuota { get; set; }
        
        [global::System.ComponentModel.DisplayName("Quota Type")]
        public string QuotaType { get; set; }

        [global::System.ComponentModel.DisplayName("Administrator Email")]
        public string AdministratorEmail { get; set; }

        /// <summary>
        /// Kept as a string rather than a number, so the threshold appears exactly as the caller
        /// supplied it.
        /// </summary>
        [global::System.ComponentModel.DisplayName("Generate notifications when usage reaches (%)")]
        public string GenerateNotification { get; set; }
       
        [global::System.ComponentModel.DisplayName("Permission Read")]
        public string PermissionRead { get; set; }
        
        [global::System.ComponentModel.DisplayName("Permission Read/Write")]
        public string PermissionReadWrite { get; set; }

        [global::System.ComponentModel.DisplayName("Files Count")]
        public int FilesCount { get; set; }

        [global::System.ComponentModel.DisplayName("Message")]
        public string Message { get; set; }
    }

}
