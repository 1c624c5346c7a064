/*
 * Loads and saves the e-mail addresses of one dynamic distribution group. On the first request,
 * BindForm fetches the options by PanelRequest.ItemID and the group Id and fills the title and the
 * address list control. The update buttons call SaveFormData, which sends the whole list back
 * under the same group Id. The exit variant and the close button redirect to the group list page.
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
    public partial class EoDynamicDistributionGroupEditEmailOptions : TalleRexModuleBase
    {

        #region Constants

        /// <summary>
        /// Keeps formatted message key for the messages on the dynamic distribution group update process
        /// </summary>
        private const string UpdateDynamicDistributionGroupMessageKey = "EO_UPDATE_DYNAMIC_DISTRIBUTION_EMAIL_OPTIONS";

        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {
            // Binding only on the first request keeps the user's edits to the address list, since
            // Page_Load runs before the click handlers read it.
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
                var dynamicDistributionGroupEmailOptions = ES.Services.ExchangeOnline.GetDynamicDistributionGroupEmailOptions(PanelRequest.ItemID, PanelRequest.DynamicDistributionGroupId.ToString());
                // The localized title text serves as a format string, with the display name as its
                // only argument.
                locTitle.Text = String.Format(GetLocalizedString(nameof(this.locTitle) + ".Text"), dynamicDistributionGroupEmailOptions.DisplayName);
                // SaveFormData reads this same control, so the stored addresses, as edited by the
                // user, are what get sent back.
                eoAddresses.SetItems(dynamicDistributionGroupEmailOptions.EmailAddresses);
            }
            catch (Exception ex)
            {
                // On failure the error is shown and the address list stays empty.
                messageBox.ShowErrorMessageWithExtractingFromServerException("DYNAMIC_DISTRIBUTION_GROUP_DATA_LOADING", ex);
            }
        }

        private void SaveFormData(bool redirectToMainGroupsPage = false)
        {
            // Invalid input stops the save before any server call.
            if (!Page.IsValid)
            {
                return;
            }

            try
            {
                var dynamicDistributionGroup = new ExchangeOnlineDynamicDistributionGroupEmailOptions
                {
                    Id = PanelRequest.DynamicDistributionGroupId,
                    EmailAddresses = eoAddresses.GetItems(SelectedState.All)
                };

                var result = ES.Services.ExchangeOnline.UpdateDynamicDistributionGroupEmailOptions(PanelRequest.ItemID, dynamicDistributionGroup);
                // A false result and an exception share one message key, and the user stays on the
                // page.
                if (!result)
                {
                    messageBox.ShowErrorMessage(UpdateDynamicDistributionGroupMessageKey);
                    return;
                }

                // On success with the exit flag, the page redirects and skips the success message.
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
            // The return URL keeps the current ItemID and the SpaceID from
            // PanelSecurity.PackageId.
            Response.Redirect(EditUrl("ItemID", PanelRequest.ItemID.ToString(), "eo_dynamic_distribution_lists", $"SpaceID={PanelSecurity.PackageId}"));
        }

        #endregion
    }
}
