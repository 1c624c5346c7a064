/*
 * Loads and saves the delivery-management settings of one dynamic distribution group. These
 * settings are whether senders must be authenticated and which accounts are accepted or rejected
 * as senders. On the first, non-postback request, BindForm fetches the settings by
 * PanelRequest.ItemID and PanelRequest.DynamicDistributionGroupId and fills the title, the two
 * radio buttons and the two account lists. Both update buttons go through SaveFormData, which
 * rebuilds the settings from the controls, refuses overlapping accept and reject lists, and sends
 * the result back. The exit variant and the close button return to the group list page.
 */
using TalleRex.Portal.UserControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.Providers;
using TalleRex.Providers.Common;
using TalleRex.WebPortal;
using TalleRex.Providers.ExchangeOnlineServices;

namespace TalleRex.Portal.ExchangeOnline
{
    public partial class EoDynamicDistributionGroupEditDeliveryManagement : TalleRexModuleBase
    {

        #region Constants

        /// <summary>
        /// Keeps formatted message key for the messages on the dynamic distribution group update process
        /// </summary>
        private const string UpdateDynamicDistributionGroupMessageKey = "EO_UPDATE_DYNAMIC_DISTRIBUTION_GROUP_DELIVERY_MANAGEMENT";

        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {
            // Binding only on the first request keeps the user's edits on postback. Page_Load runs
            // before the click handlers, so rebinding here would overwrite the posted values
            // before SaveFormData reads them.
            if (!IsPostBack)
            {
                BindForm();
            }
        }

        protected void btnUpdate_Click(object sender, EventArgs e)
        {
            SaveFormData();
        }

        protected void btnUpdateAndExit_Click(object sender, EventArgs e)
        {
            SaveFormData(true);
        }

        protected void btnClose_Click(object sender, EventArgs e)
        {
            RedirectToDynamicDistributionGroups();
        }

        #region Private methods

        private void BindForm()
        {
            try
            {
                var dynamicDistributionGroupDeliveryManagement = ES.Services.ExchangeOnline.GetDynamicDistributionGroupDeliveryManagement(PanelRequest.ItemID, PanelRequest.DynamicDistributionGroupId.ToString());
                // The localized title text is used as a format string, with the group's display
                // name as its only argument.
                locTitle.Text = String.Format(GetLocalizedString(nameof(this.locTitle) + ".Text"), dynamicDistributionGroupDeliveryManagement.DisplayName);
                // Both radio buttons mirror one flag: the inside option is checked when sender
                // authentication is required and the inside-and-outside option otherwise, so
                // exactly one starts checked.
                rbOrgTypeInside.Checked = dynamicDistributionGroupDeliveryManagement.RequireSenderAuthenticationEnabled;
                rbOrgTypeInsideOutside.Checked = !dynamicDistributionGroupDeliveryManagement.RequireSenderAuthenticationEnabled;
                acceptAccounts.SetItems(dynamicDistributionGroupDeliveryManagement.AcceptAccounts);
                rejectAccounts.SetItems(dynamicDistributionGroupDeliveryManagement.RejectAccounts);
            }
            catch (Exception ex)
            {
                // A load failure is shown in the message box instead of being thrown, and the form
                // is left unfilled.
                messageBox.ShowErrorMessageWithExtractingFromServerException("DYNAMIC_DISTRIBUTION_GROUP_DATA_LOADING", ex);
            }
        }

        private void SaveFormData(bool redirectToMainGroupsPage = false)
        {
            // When a validator fails, the method returns without a message of its own and without
            // calling the server.
            if (!Page.IsValid)
            {
                return;
            }

            try
            {
                // Both lists are read with SelectedState.All before anything is sent, so the
                // overlap check below sees exactly what would be saved.
                var acceptAccounts = this.acceptAccounts.GetItems(SelectedState.All);
                var rejectAccounts = this.rejectAccounts.GetItems(SelectedState.All);

                // Accounts are matched only by the Id key given to the comparer. For example,
                // accept {A, B} and reject {B, C} share B, so a conflict error is shown and
                // nothing is sent.
                if (acceptAccounts.Intersect(rejectAccounts, new EqualityComparer<ExchangeOnlineAccount, string>(x => x.Id)).Any())
                {
                    messageBox.ShowErrorMessage("EXCHANGE_ONLINE_UPDATE_DELIVERY_MANAGEMENT_CONFLICT");
                    return;
                }

                // Only the inside radio button is read, because the other button is its
                // complement.
                var dynamicDistributionGroup = new ExchangeOnlineDynamicDistributionGroupDeliveryManagement
                {
                    Id = PanelRequest.DynamicDistributionGroupId,
                    RequireSenderAuthenticationEnabled = rbOrgTypeInside.Checked,
                    AcceptAccounts = acceptAccounts,
                    RejectAccounts = rejectAccounts
                };

                var result = ES.Services.ExchangeOnline.UpdateDynamicDistributionGroupDeliveryManagement(PanelRequest.ItemID, dynamicDistributionGroup);
                // A false result is reported with the same message key used for exceptions, and
                // the page stays where it is.
                if (!result)
                {
                    messageBox.ShowErrorMessage(UpdateDynamicDistributionGroupMessageKey);
                    return;
                }

                // With the exit flag, the redirect replaces the success message, so no message is
                // shown before leaving.
                if (redirectToMainGroupsPage)
                {
                    RedirectToDynamicDistributionGroups();
                    return;
                }

                messageBox.ShowSuccessMessage(UpdateDynamicDistributionGroupMessageKey);
            }
            catch (Exception exception)
            {
                messageBox.ShowErrorMessageWithExtractingFromServerException(UpdateDynamicDistributionGroupMessageKey, exception);
            }
        }

        private void RedirectToDynamicDistributionGroups()
        {
            // The list page URL carries the current ItemID and a SpaceID taken from
            // PanelSecurity.PackageId, so the list opens for the same item and package.
            Response.Redirect(EditUrl("ItemID", PanelRequest.ItemID.ToString(), "eo_dynamic_distribution_lists", $"SpaceID={PanelSecurity.PackageId}"));
        }

        #endregion
    }
}
