/*
 * Loads and saves the delegation lists of one dynamic distribution group: accounts that may send
 * as the group and accounts that may send on its behalf. On the first request, BindForm fetches
 * both lists by PanelRequest.ItemID and the group Id and fills the two account list controls.
 * SaveFormData reads both controls back and sends them together in a single update call. The exit
 * variant and the close button return to the group list page.
 */
using TalleRex.Portal.UserControls;
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.Providers;
using TalleRex.Providers.Common;
using TalleRex.WebPortal;
using TalleRex.Providers.ExchangeOnlineServices;

namespace TalleRex.Portal.ExchangeOnline
{
    public partial class EoDynamicDistributionGroupEditGroupDelegation : TalleRexModuleBase
    {

        #region Constants

        /// <summary>
        /// Keeps formatted message key for the messages on the dynamic distribution group update process
        /// </summary>
        private const string UpdateDynamicDistributionGroupMessageKey = "EO_UPDATE_DYNAMIC_DISTRIBUTION_GROUP_DELEGATION";

        #endregion

        #region Pages

        protected void Page_Load(object sender, EventArgs e)
        {
            // Binding only on the first request keeps the user's list edits, because the click
            // handlers run after Page_Load on a postback.
            if (!IsPostBack)
            {
                BindForm();
            }
        }

        #endregion

        #region Events

        protected void btnUpdate_Click(object sender, EventArgs e)
        {
            SaveFormData();
        }

        protected void btnUpdateAndExit_Click(object sender, EventArgs e)
        {
            SaveFormData(true);
        }

        protected void btnClose_Click(object sender, System.EventArgs e)
        {
            RedirectToDynamicDistributionGroups();
        }

        #endregion

        #region Private Methods

        private void BindForm()
        {
            try
            {
                // The group Id is passed as a string here, while the save call sends it inside the
                // object.
                var dynamicDistributionGroup = ES.Services.ExchangeOnline.GetDynamicDistributionGroupDelegation(PanelRequest.ItemID, PanelRequest.DynamicDistributionGroupId.ToString());
                // The localized title text is formatted with the display name as its only
                // argument.
                locTitle.Text = String.Format(GetLocalizedString(nameof(this.locTitle) + ".Text"), dynamicDistributionGroup.DisplayName);
                // Each list control is seeded from its own stored list, and the same controls are
                // read back at save time.
                sendAsAccounts.SetItems(dynamicDistributionGroup.SendAs);
                sendOnBehalfAccounts.SetItems(dynamicDistributionGroup.SendOnBehalf);
            }
            catch (Exception ex)
            {
                // On failure the error is shown and both lists stay empty.
                messageBox.ShowErrorMessageWithExtractingFromServerException("DYNAMIC_DISTRIBUTION_GROUP_DATA_LOADING", ex);
            }
        }

        private void SaveFormData(bool redirectToMainGroupsPage = false)
        {
            // Failed validation ends the save with no server call.
            if (!Page.IsValid)
            {
                return;
            }

            try
            {
                // Both lists are read in full. No check is made here that they are disjoint, so
                // one account can appear in both.
                var sendAs = sendAsAccounts.GetItems(SelectedState.All);
                var sendOnBehalf = sendOnBehalfAccounts.GetItems(SelectedState.All);

                var dynamicDistributionGroup = new ExchangeOnlineDynamicDistributionGroupDelegation
                {
                    Id = PanelRequest.DynamicDistributionGroupId,
                    SendAs = sendAs,
                    SendOnBehalf = sendOnBehalf
                };

                var result = ES.Services.ExchangeOnline.UpdateDynamicDistributionGroupDelegation(PanelRequest.ItemID, dynamicDistributionGroup);
                // A false result and an exception both show the page's message key.
                if (!result)
                {
                    messageBox.ShowErrorMessage(UpdateDynamicDistributionGroupMessageKey);
                    return;
                }

                // With the exit flag, the redirect replaces the success message.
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
            // The list URL reuses the current ItemID and the SpaceID from PanelSecurity.PackageId.
            Response.Redirect(EditUrl("ItemID", PanelRequest.ItemID.ToString(), "eo_dynamic_distribution_lists", $"SpaceID={PanelSecurity.PackageId}"));
        }

        #endregion
    }
}
