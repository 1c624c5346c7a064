/*
 * Dashboard for cloud folder usage per hosted organization. Page_Init binds the customer dropdown,
 * whose DataBinding handler lists the organizations reachable by the effective user. Page_Load
 * then reads the selected id, points the data table, cost chart and quota viewers at it, and
 * stores it in a hidden field. Id 0 ("All Hosted Orgs") shows all data and hides the quotas; a
 * negative id, or an organization without a users domain, only shows a warning.
 */
using TalleRex.EnterpriseServer;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls;
using TalleRex.Providers.HostedSolution;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.HtmlControls;

namespace TalleRex.Portal.CloudFolders
{
    public class CloudFoldersDashboard : TalleRexModuleBase
    {
        private const string BASE_CLOUD_FOLDERS_API_URL = "/api/CloudFoldersDashboard/GetCloudFoldersDashboardPaged";

        protected EnableAsyncTasksSupport asyncTasks;
        protected SimpleMessageBox messageBox;
        protected System.Web.UI.WebControls.HiddenField hdnItemId;
        protected System.Web.UI.WebControls.Localize DropDownListLabel;
        protected BootstrapDropDownList ddlCustomers;
        protected CynedexDataTable CloudFoldersDashboardTable;
        protected System.Web.UI.WebControls.Localize Localize1;
        protected Chart chartCostByResources;
        protected System.Web.UI.WebControls.Localize locQuotaFolders;
        protected QuotaViewer foldersQuota;
        protected System.Web.UI.WebControls.Localize locQuotaAvailableSpace;
        protected QuotaViewer spaceAvailableQuota;

        /// <summary>
        /// Selecting organization 12 gives BASE_CLOUD_FOLDERS_API_URL followed by "?ItemID=12".
        /// </summary>
        string CloudFoldersDashboardApiUrl { 
            get {
                return BASE_CLOUD_FOLDERS_API_URL + "?ItemID=" + ddlCustomers.SelectedValue;
            }
        }

        IEnumerable<Organization> _organizations;
        /// <summary>
        /// Selected organization id parsed in Page_Load and read by BindSharedFoldersStats, so that
        /// method must run after it is set.
        /// </summary>
        int selectedValue;
        protected void Page_Init(object sender, EventArgs e)
        {
            ddlCustomers.DataBind();

            _organizations = new List<Organization>();
        }

        protected void Page_Load(object sender, System.EventArgs e)
        {

            try
            {
                // The table URL is set before the id is parsed, so it still carries the selection
                // when a later step fails or returns early.
                CloudFoldersDashboardTable.ApiUrl = CloudFoldersDashboardApiUrl;
                // An empty or non-numeric selection makes Convert.ToInt32 throw, and the catch
                // below shows the error message instead.
                selectedValue = Convert.ToInt32(ddlCustomers.SelectedValue);
                if (selectedValue >= 0)
                {
                    if (selectedValue > 0 && !ES.Services.EnterpriseStorage.CheckUsersDomainExists(selectedValue))
                    {
                        messageBox.ShowWarningMessage("WEB_SITE_IS_NOT_CREATED");
                        return;
                    }
                    // The selected id is appended to the chart's data URL, and the chart bound again: by
                    // itself it binds only on a first load, so a customer picked later would draw nothing.
                    chartCostByResources.ChartDataUrl += ddlCustomers.SelectedValue;
                    chartCostByResources.BindData();
                    BindSharedFoldersStats();
                    hdnItemId.Value = ddlCustomers.SelectedValue;
                }
                else
                {
                    messageBox.ShowWarningMessage("WEB_SITE_IS_NOT_CREATED");
                    return; 
                }
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("Websites are not created for organization", ex);
            }

        }


        /// <summary>
        /// Adds the fixed "All Hosted Orgs" item with value 0, then one item per organization
        /// sorted by name. When GetUsers returns any users, the organizations come from those
        /// users; otherwise they come from the effective user id alone.
        /// </summary>
        protected void ddlCustomers_DataBinding(Object sender, EventArgs e)
        {
            try
            {
                var ddl = (BootstrapDropDownList)sender;
                int userId = PanelSecurity.EffectiveUserId;
                int counter = 0;

                var users = ES.Services.Users.GetUsers(userId, false);
                var shareFolderOrganizations = users.Any() ? ES.Services.Organizations.GetCloudFoldersOrganizationsByUsers(users)
                                                   : ES.Services.Organizations.GetCloudFoldersOrganizationsByUserId(userId);

                _organizations = shareFolderOrganizations;

                ddl.Items.Add(new System.Web.UI.WebControls.ListItem { 
                    Value = "0",
                    Text = "All Hosted Orgs"
                });
                foreach (var o in _organizations.OrderBy(o => o.Name))
                {

                    // A failure on one organization skips just that item. Because counter advances
                    // only after a successful Add, the Selected flag goes to the first item
                    // actually added.
                    try
                    {
                        ddl.Items.Add(new System.Web.UI.WebControls.ListItem
                        {
                            Value = o.Id.ToString(), 
                            Text = o.Name,
                            Selected = counter == 0 ? true : false
                            
                        });
                        counter++;
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("An error has occurred. Try to retry the request.", ex);
            }
        }

       /// <summary>
       /// For the all-organizations selection, hides both quota viewers and their labels; otherwise
       /// fills them from the storage statistics of the selected organization.
       /// </summary>
       private void BindSharedFoldersStats()
        {
            if (selectedValue == 0)
            {
                locQuotaFolders.Visible = false;
                foldersQuota.Visible = false;
                locQuotaAvailableSpace.Visible = false;
                spaceAvailableQuota.Visible = false;

            }
            else
            {
                locQuotaFolders.Visible = true;
                foldersQuota.Visible = true;
                locQuotaAvailableSpace.Visible = true;
                spaceAvailableQuota.Visible = true;

                var statistics = ES.Services.EnterpriseStorage.GetStatisticsByOrganization(selectedValue);

                // Each viewer splits usage between this organization and the rest: with 10 folders
                // created in total, 4 of them here, and 20 allocated, used is 4, others 6 and
                // quota 20.
                foldersQuota.QuotaUsedValue = statistics.CreatedEnterpriseStorageFoldersCurrentOrganization;
                foldersQuota.QuotaUsedOthersValue = statistics.CreatedEnterpriseStorageFolders - statistics.CreatedEnterpriseStorageFoldersCurrentOrganization;
                foldersQuota.QuotaValue = statistics.AllocatedEnterpriseStorageFolders;

                spaceAvailableQuota.QuotaUsedValue = statistics.UsedEnterpriseStorageSpaceCurrentOrganization;
                spaceAvailableQuota.QuotaUsedOthersValue = statistics.UsedEnterpriseStorageSpace - statistics.UsedEnterpriseStorageSpaceCurrentOrganization;
                spaceAvailableQuota.QuotaValue = statistics.AllocatedEnterpriseStorageSpace;
            }
        }
    }
}
