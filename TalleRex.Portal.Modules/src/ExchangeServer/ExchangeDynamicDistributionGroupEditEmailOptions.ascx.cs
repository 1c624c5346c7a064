/*
 * Shows and saves the e-mail addresses of one dynamic distribution group. On the first request,
 * BindForm fetches the group's e-mail options for the request's ItemID and group id, puts the
 * display name into the title and puts the addresses into the address list control. Update and
 * Update-and-Exit both call SaveFormData, which, after validation, sends the list's items back and
 * then shows a success message or redirects to the group list. Close redirects without saving.
 */
using System;
using TalleRex.Portal.UserControls;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.Portal.ExchangeServer
{
    public partial class ExchangeDynamicDistributionGroupEditEmailOptions : TalleRexModuleBase
    {
        private const string UpdateDynamicDistributionGroupMessageKey = "EXCHANGE_UPDATE_DYNAMIC_DISTRIBUTION_EMAIL_OPTIONS";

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
                // If this call throws, no control on the form is filled and the error is shown
                // under the data-loading key.
                var dynamicDistributionGroupEmailOptions = ES.Services.ExchangeServer.GetDynamicDistributionGroupEmailOptions(PanelRequest.ItemID, PanelRequest.DynamicDistributionGroupId.ToString());
                locTitle.Text = string.Format(GetLocalizedString("locTitle.Text"), dynamicDistributionGroupEmailOptions.DisplayName);

                exchangeAddresses.SetItems(dynamicDistributionGroupEmailOptions.EmailAddresses);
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
                return;
            }
            try
            {
                var emailOptions = new ExchangeDynamicDistributionGroupEmailOptions
                {
                    Id = PanelRequest.DynamicDistributionGroupId,
                    EmailAddresses = exchangeAddresses.GetItems(SelectedState.All)
                };
                var res = ES.Services.ExchangeServer.UpdateDynamicDistributionGroupEmailOptions(PanelRequest.ItemID, emailOptions);
                // On a false result, the same key as the success message is shown as an error and
                // no redirect happens.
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
            Response.Redirect(EditUrl("ItemID", PanelRequest.ItemID.ToString(), "dynamic_distribution_lists",new[] { $"SpaceID={PanelSecurity.PackageId}"}));
        }
    }
}
