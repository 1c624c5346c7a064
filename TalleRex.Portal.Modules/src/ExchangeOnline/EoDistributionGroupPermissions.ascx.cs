/*
 * Code-behind for a distribution group's permissions page. It uses two ExchangeOnlineAccountList
 * controls, one for SendAs accounts and one for SendOnBehalf accounts. On the first request it
 * loads the group for its header name and then the group's permissions, filling both lists. Save
 * passes SelectedState.All to each list's GetItems and sends both results together in one
 * ExchangeOnlineDistributionGroupPermissions. It sends the full lists rather than an added/removed
 * set like the member-of page. Failures are shown through messageBox, and a failed save returns
 * false.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using TalleRex.Portal.ExchangeOnline.DistributionGroups.UserControls;
using TalleRex.Portal.ExchangeOnline.UserControls;
using TalleRex.Portal.ExchangeOnline.UserControls.Tools;
using TalleRex.Portal.UserControls;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.ExchangeOnlineServices.DistributionGroups;

namespace TalleRex.Portal.ExchangeOnline
{
    public class EoDistributionGroupPermissions : EoDistributionGroupsModuleBase
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected Image Image1;
        protected Localize locTitle;
        protected Literal litDisplayName;
        protected EoDistributionListTabs tabs;
        protected SimpleMessageBox messageBox;
        protected UpdatePanel GeneralUpdatePanel;
        protected Panel panelSendAsPermission;
        protected ExchangeOnlineAccountList SendAsPermission;
        protected Panel panelSendOnBehalf;
        protected ExchangeOnlineAccountList SendOnBehalf;
        protected ItemButtonPanel buttonPanel;
        protected ValidationSummary ValidationSummary1;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Binding is skipped on postbacks, so accounts added or removed in the lists are kept
            // until Save.
            if (!Page.IsPostBack)
                BindSettings();
        }

        private void BindSettings()
        {
            try
            {
                // The group is fetched first only for its name. If it throws, the permission lists
                // stay unfilled.
                var dlist = ES.Services.ExchangeOnline.GetDistributionGroup(PanelRequest.ItemID, PanelRequest.Name);
                litDisplayName.Text = HttpUtility.HtmlEncode(dlist.DisplayName);

                var dlistPermissions = ES.Services.ExchangeOnline.GetDistributionGroupPermissions(PanelRequest.ItemID, PanelRequest.Name);
                // Each list is filled from its own property of the returned permissions object.
                SendAsPermission.SetItems(dlistPermissions.SendAs);
                SendOnBehalf.SetItems(dlistPermissions.SendOnBehalf);
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("EO_GET_DISTRIBUTION_GROUP_PERMISSIONS", ex);
            }
        }

        protected override bool Save()
        {
            if (!Page.IsValid)
                return false;

            try
            {
                // Both properties are rebuilt from the lists on every save, even when only one
                // list was changed.
                var dlistPermissions = new ExchangeOnlineDistributionGroupPermissions
                {
                    SendOnBehalf = SendOnBehalf.GetItems(SelectedState.All),
                    SendAs = SendAsPermission.GetItems(SelectedState.All)
                };

                // Success is reported only after this call returns without throwing.
                ES.Services.ExchangeOnline.SetDistributionGroupPermissions(PanelRequest.ItemID, PanelRequest.Name, dlistPermissions);

                messageBox.ShowSuccessMessage("EO_SET_DISTRIBUTION_GROUP_PERMISSIONS");
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("EO_SET_DISTRIBUTION_GROUP_PERMISSIONS", ex);
                return false;
            }
            return true;
        }
    }
}
