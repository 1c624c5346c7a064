/*
 * Loads the personal folders page for an organization. On the first load it shows storage totals
 * and stores the item id when CheckUsersDomainExists passes, and shows a warning when it does not.
 * It relays results from the personal folder actions control to this module's message box.
 */
using System;
using System.Web;
using TalleRex.Portal.ExchangeServer.UserControls;
using TalleRex.Portal.UserControls;

namespace TalleRex.Portal.ExchangeServer
{
    public partial class EnterpriseStoragePersonalFolders : TalleRexModuleBase
    {
        protected string GetDriveImage()
        {
            return "~/App_Themes/" + Page.Theme + "/Images/Exchange/net_drive16.png";
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // Set on every request, postbacks included, to the absolute path of the drive icon
                // in the current theme.
                DefalutPageData.Value = VirtualPathUtility.ToAbsolute
                (GetDriveImage());
                if (!IsPostBack)
                {
                    if (ES.Services.EnterpriseStorage.CheckUsersDomainExists(PanelRequest.ItemID))
                    {
                        enterpriseStorageCloudFoldersTotalInfo.BindEnterpriseStorageStats(PanelRequest.ItemID);
                        hdnItemId.Value = PanelRequest.ItemID.ToString();
                    }
                    else
                    {
                        messageBox.ShowWarningMessage("WEB_SITE_IS_NOT_CREATED");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including from the domain check or the stats binding, is shown as
                // an error.
                messageBox.ShowErrorMessage("", ex);
            }
        }

        /// <summary>
        /// Message types other than error, warning and success are ignored.
        /// </summary>
        protected void PersonalFolderActions_OnActionFinished(object sender, MessageEventArgs e)
        {
            if (e.Type == MessageBoxType.Error)
                ShowErrorMessage(e.Message);
            else if (e.Type == MessageBoxType.Warning)
                ShowWarningMessage(e.Message);
            else if (e.Type == MessageBoxType.Success)
                ShowSuccessMessage(e.Message);
        }
    }
}
