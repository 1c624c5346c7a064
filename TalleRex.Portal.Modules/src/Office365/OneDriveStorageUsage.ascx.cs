/*
 * On first load, shows a OneDrive usage report for an organization. It requests all users in one
 * page with OneDrive info and item counts attached, and keeps only Office 365 accounts whose
 * OneDrive info is present. Those users are bound to the grid, and their count, total megabytes
 * and item numbers are summed into the summary labels.
 */
using System;
using System.Linq;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;

namespace TalleRex.Portal.Office365
{
    public partial class OneDriveStorageUsage : TalleRexModuleBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                BindStatistics();
            }
        }

        private void BindStatistics()
        {
            int onedrives = 0;
            int totalItems = 0;
            double totalOneDrivesSize = 0;
            // A start index of 0 with a count of int.MaxValue fetches every user in a single page.
            OrganizationUser[] users = ES.Services.Organizations.GetOrganizationUsersPagedWithOneDriveInfoAndItemsNumber(
                                                                PanelRequest.ItemID, 
                                                                null, 
                                                                null, 
                                                                null, 
                                                                0, 
                                                                int.MaxValue, 
                                                                -1
                                                                ).PageUsers.Where(u => u.IsO365Account && u.O365OneDriveInfo != null).ToArray();
            gvOneDrives.DataSource = users;
            gvOneDrives.DataBind();

            foreach (var user in users)
            {
                onedrives++;
                totalOneDrivesSize += user.O365OneDriveInfo.StorageUsageCurrentMB;
                totalItems += user.O365OneDriveInfo.ItemsNumber;
            }
            // The N0 format rounds to whole megabytes and adds the culture's group separators.
            lblTotalOneDrivesSize.Text = totalOneDrivesSize.ToString("N0");
            lblTotalOneDrives.Text = onedrives.ToString();
            // Guarded so that an organization without OneDrives shows 0. Example: 3 OneDrives
            // totalling 1000 MB average 333.33, which displays as "333".
            decimal averageOneDriveSize = onedrives == 0 ? 0 : (decimal)totalOneDrivesSize / (decimal)onedrives;
            lblAverageOneDriveSize.Text = averageOneDriveSize.ToString("N0");
            // At or above MaxCalculatedItemsNumber, the exact total is not shown; the label reads
            // that limit followed by "or more".
            lblTotalItemsNumber.Text = totalItems < O365OneDriveInfo.MaxCalculatedItemsNumber
                                                ? totalItems.ToString()
                                                : String.Format("{0} or more", O365OneDriveInfo.MaxCalculatedItemsNumber);
        }
    }
}
