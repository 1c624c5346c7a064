/*
 * Backs the list of one organization's SharePoint Online site collections. On every load,
 * including postbacks, BindStats shows how many collections this organization and the other
 * organizations have created, read from cached organization statistics. The control builds edit
 * URLs for individual collections and sends the create button to the edit control in add mode. It
 * deletes a row by loading the collection and passing it to the remove service.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Portal;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls;

namespace TalleRex.Portal
{
    public class SharePointOnlineSiteCollections : TalleRexModuleBase
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected SimpleMessageBox messageBox;
        protected Localize Localize1;
        protected BootstrapDropDownList FilterColumn;
        protected SimpleButton btnCreateSiteCollection;
        protected Localize locQuota;
        protected QuotaViewer siteCollectionsQuota;

        protected void Page_Load(object sender, EventArgs e)
        {
            BindStats();
        }

        private void BindStats()
        {
            OrganizationStatistics orgStats = PackagesHelper.GetCachedOrgStatistics(PanelRequest.ItemID);
            siteCollectionsQuota.QuotaUsedValue = orgStats.CreatedSharePointOnlineSiteCollectionsCurrentOrganization;
            // Others' usage is the total minus this organization's count: a total of 10 with 4
            // here shows 6 for the rest.
            siteCollectionsQuota.QuotaUsedOthersValue = orgStats.CreatedSharePointOnlineSiteCollections - orgStats.CreatedSharePointOnlineSiteCollectionsCurrentOrganization;
            siteCollectionsQuota.QuotaValue = -1;
        }

        protected void btnCreateSiteCollection_Click(object sender, EventArgs e)
        {
            // No SiteCollectionID is passed, so the edit control opens in add mode.
            Response.Redirect(EditUrl("ItemID", PanelRequest.ItemID.ToString(), "sharepoint_online_edit_sitecollection", "SpaceID=" + PanelSecurity.PackageId.ToString()));
        }

        public string GetSiteCollectionEditUrl(string siteCollectionId)
        {
            // Carries both the collection id and the organization item id, which the edit control
            // needs to load the collection.
            return EditUrl("SpaceID",
                          PanelSecurity.PackageId.ToString(),
                          "sharepoint_online_edit_sitecollection",
                          new string[] { "SiteCollectionID=" + siteCollectionId, "ItemID=" + PanelRequest.ItemID.ToString() });
        }

        #region Event Handlers

        protected void odsSharePointEnterpriseSiteCollectionPaged_Selected(object sender, ObjectDataSourceStatusEventArgs e)
        {
            if (e.Exception != null)
            {
                messageBox.ShowErrorMessage("HOSTEDSHAREPOINT_GET_SITECOLLECTIONS", e.Exception);
                e.ExceptionHandled = true;
            }
        }

        protected void gvSiteCollections_RowCommand(object sender, CommandEventArgs e)
        {
            if (e.CommandName == "DeleteItem")
            {
                // The command argument is the collection id, with 0 passed to ParseInt as the
                // default.
                var siteCollectionId = Utils.ParseInt(e.CommandArgument.ToString(), 0);

                try
                {
                    // The remove service takes the collection object, so the collection is loaded
                    // by id first.
                    var siteCollection = ES.Services.SharePointOnline.GetSharePointOnlineSiteCollection(PanelRequest.ItemID, siteCollectionId);
                    var result = ES.Services.SharePointOnline.RemoveSharePointOnlineSiteCollection(PanelRequest.ItemID, siteCollection);
                    if (result < 0)
                    {
                        messageBox.ShowResultMessage(result);
                        return;
                    }
                    // Statistics are rebound after a delete because Page_Load already bound them
                    // before this event ran.
                    BindStats();
                }
                catch (Exception ex)
                {
                    messageBox.ShowErrorMessage("HOSTEDSHAREPOINT_DELETE_SITECOLLECTION", ex);
                }
            }
        }

        #endregion
    }
}
