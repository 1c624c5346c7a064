/*
 * Loads and saves the mail tip text of one dynamic distribution group. On the first request,
 * BindForm fetches it by PanelRequest.ItemID and the group Id and puts it in the text box.
 * SaveFormData sends the trimmed text back once the page validators pass. The exit variant and the
 * close button return to the group list page.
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
    public partial class EoDynamicDistributionGroupEditMailTip : TalleRexModuleBase
    {

        #region Constants

        /// <summary>
        /// Keeps formatted message key for the messages on the dynamic distribution group update process
        /// </summary>
        private const string UpdateDynamicDistributionGroupMessageKey = "EO_UPDATE_DYNAMIC_DISTRIBUTION_GROUP_MAILTIP";

        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {
            // Binding only on the first request keeps typed text, because Page_Load runs before
            // the click handlers read the text box.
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
                var dynamicDistributionGroupMailTip = ES.Services.ExchangeOnline.GetDynamicDistributionGroupMailTip(PanelRequest.ItemID, PanelRequest.DynamicDistributionGroupId.ToString());
                // The localized title text is formatted with the display name as its only
                // argument.
                locTitle.Text = String.Format(GetLocalizedString(nameof(this.locTitle) + ".Text"), dynamicDistributionGroupMailTip.DisplayName);
                // The stored mail tip is shown untrimmed; trimming happens only when saving.
                txtMailtip.Text = dynamicDistributionGroupMailTip.MailTip;
            }
            catch (Exception ex)
            {
                // On failure the error is shown and the text box stays empty.
                messageBox.ShowErrorMessageWithExtractingFromServerException("DYNAMIC_DISTRIBUTION_GROUP_DATA_LOADING", ex);
            }
        }

        private void SaveFormData(bool redirectToMainGroupsPage = false)
        {
            // Page.IsValid reflects the page's validators, including the required-field validator
            // declared for the mail tip, and the save stops when any of them fails.
            if (!Page.IsValid)
            {
                return;
            }

            try
            {
                // Surrounding whitespace is trimmed before sending, so "  Hello  " is saved as
                // "Hello".
                var dynamicDistributionGroupMailTip = new ExchangeOnlineDynamicDistributionGroupMailTip
                {
                    Id = PanelRequest.DynamicDistributionGroupId,
                    MailTip = txtMailtip.Text.Trim()
                };

                var result = ES.Services.ExchangeOnline.UpdateDynamicDistributionGroupMailTip(PanelRequest.ItemID, dynamicDistributionGroupMailTip);
                // A false result and an exception share the page's message key, and the page stays
                // put.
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
            // The return URL keeps the current ItemID and the SpaceID from
            // PanelSecurity.PackageId.
            Response.Redirect(EditUrl("ItemID", PanelRequest.ItemID.ToString(), "eo_dynamic_distribution_lists", $"SpaceID={PanelSecurity.PackageId}"));
        }

        #endregion
    }
}
