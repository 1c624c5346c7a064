/*
 * Shows a storage report for one organization's SharePoint Online sites: the number of sites,
 * their combined disk space and the tenant storage quota. BindGrid fetches the per-site disk space
 * and the quota from the enterprise server and fills the labels. It runs on the first load and
 * again when the recalculate button is pressed.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using TalleRex.Portal;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls;

namespace TalleRex.Portal
{
    public class SharePointOnlineStorageUsage : TalleRexModuleBase
    {
        protected SimpleMessageBox messageBox;
        protected CollapsiblePanel secSiteCollectionsReport;
        protected Panel siteCollectionsReport;
        protected Localize Localize1;
        protected SimpleButton btnRecalculateDiscSpace;
        protected Localize locTotalboxItems;
        protected Label lblTotalItems;
        protected Localize locTotalMailboxesSize;
        protected Label lblTotalSize;
        protected Localize locTotalSpaceAvailable;
        protected Label lblTotalAvailable;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                BindGrid();
            }
        }

        protected void btnRecalculateDiscSpace_Click(object sender, EventArgs e)
        {
            BindGrid();
        }

        private void BindGrid()
        {
            try
            {
                int errorCode;
                var sitesDiskSpace = ES.Services.SharePointOnline.GetSharePointOnlineSitesDiskSpace(PanelRequest.ItemID, out errorCode);
                // A negative error code is shown, and the labels keep their previous text.
                if (errorCode < 0)
                {
                    messageBox.ShowResultMessage(errorCode);
                    return;
                }

                var availableTenantStorage = ES.Services.SharePointOnline.GetTenantStorageQuota(PanelRequest.ItemID);
                // Numbers are written in fixed-point notation using the current culture's decimal
                // digits.
                lblTotalAvailable.Text = availableTenantStorage.ToString("F");

                // A single entry with an empty URL stands for no sites, so both totals show zero
                // instead of a count of 1.
                if (sitesDiskSpace != null && (sitesDiskSpace.Length == 1 && string.IsNullOrEmpty(sitesDiskSpace[0].Url)))
                {
                    lblTotalItems.Text = "0";
                    lblTotalSize.Text = "0.00";
                    return;
                }

                // With a null array the count and size labels are left unchanged.
                if (sitesDiskSpace != null)
                {
                    lblTotalItems.Text = sitesDiskSpace.Length.ToString();
                    var totalSize = sitesDiskSpace.Sum(d => d.DiskSpace);
                    lblTotalSize.Text = totalSize.ToString("F");
                }
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("SHAREPOINT_ONLINE_RECALCULATE_SIZE", ex);
            }
        }
    }
}
