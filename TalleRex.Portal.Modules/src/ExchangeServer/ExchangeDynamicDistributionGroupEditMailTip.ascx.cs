/*
 * Shows and saves the MailTip text of one dynamic distribution group. The first request loads the
 * group's MailTip record for the request's ItemID and group id into the title and text box, and
 * later requests do not reload it over the user's edits. SaveFormData runs once the page
 * validators pass, sends the trimmed text and then redirects to the group list or shows a success
 * message.
 */
using System;
using TalleRex.Portal.UserControls;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.Portal.ExchangeServer
{
    public partial class ExchangeDynamicDistributionGroupEditMailTip : TalleRexModuleBase
    {
        private const string UpdateDynamicDistributionGroupMessageKey = "EXCHANGE_UPDATE_DYNAMIC_DISTRIBUTION_GROUP_MAILTIP";

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                this.BindForm();
            }
        }

        protected void btnUpdate_Click(object sender, EventArgs e)
        {
            this.SaveFormData();
        }

        protected void btnUpdateAndExit_Click(object sender, EventArgs e)
        {
            this.SaveFormData(true);
        }

        protected void btnClose_Click(object sender, EventArgs e)
        {
            this.RedirectToDynamicDistributionGroups();
        }

        private void BindForm()
        {
            try
            {
                var dynamicDistributionGroupMailTip = ES.Services.ExchangeServer.GetDynamicDistributionGroupMailTip(PanelRequest.ItemID, PanelRequest.DynamicDistributionGroupId.ToString());
                locTitle.Text = string.Format(GetLocalizedString("locTitle.Text"), dynamicDistributionGroupMailTip.DisplayName);
                txtMailtip.Text = dynamicDistributionGroupMailTip.MailTip;
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessageWithExtractingFromServerException("DYNAMIC_DISTRIBUTION_GROUP_DATA_LOADING", ex);
            }
        }

        private void SaveFormData(bool redirectToMainGroupsPage = false)
        {
            if (!Page.IsValid)
            {
                // Stops before any service call when a page validator fails, such as
                // valRequiredMailTip.
                return;
            }
            try
            {
                var mailTip = new ExchangeDynamicDistributionGroupMailTip
                {
                    Id = PanelRequest.DynamicDistributionGroupId,
                    MailTip = txtMailtip.Text.Trim()
                };
                var res = ES.Services.ExchangeServer.UpdateDynamicDistributionGroupMailTip(PanelRequest.ItemID, mailTip);
                // A false result shows the shared key as an error and leaves the user on the page
                // without redirecting.
                if (!res)
                {
                    messageBox.ShowErrorMessage(UpdateDynamicDistributionGroupMessageKey);
                    return;
                }
                if (redirectToMainGroupsPage)
                {
                    this.RedirectToDynamicDistributionGroups();
                }
                else
                {
                    messageBox.ShowSuccessMessage(UpdateDynamicDistributionGroupMessageKey);
                }
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessageWithExtractingFromServerException(UpdateDynamicDistributionGroupMessageKey, ex);
            }
        }

        private void RedirectToDynamicDistributionGroups()
        {
            // Same target as Close: the dynamic_distribution_lists control for the current ItemID,
            // with the package id passed as SpaceID.
            Response.Redirect(EditUrl("ItemID", PanelRequest.ItemID.ToString(), "dynamic_distribution_lists",new[] { $"SpaceID={PanelSecurity.PackageId}"}));
        }
    }
}
