/*
 * Shows and saves the delegation settings of one dynamic distribution group: the Send As and Send
 * On Behalf account lists. BindForm runs only on the first request and loads the delegation record
 * for the request's ItemID and group id into the title and the two account lists. SaveFormData,
 * shared by both update buttons, reads both lists back and sends them in one update call, then
 * redirects or reports success. Load and save failures appear in the message box.
 */
using System;
using TalleRex.Portal.UserControls;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.Portal.ExchangeServer
{
    public partial class ExchangeDynamicDistributionGroupEditGroupDelegation : TalleRexModuleBase
    {
        /// <summary>
        /// Used as the key for the success, refused-update and exception messages of a save.
        /// </summary>
        private const string UpdateDynamicDistributionGroupMessageKey = "EXCHANGE_UPDATE_DYNAMIC_DISTRIBUTION_GROUP_DELEGATION";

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
                var dynamicDistributionGroupDelegation = ES.Services.ExchangeServer.GetDynamicDistributionGroupDelegation(PanelRequest.ItemID, PanelRequest.DynamicDistributionGroupId.ToString());
                locTitle.Text = string.Format(GetLocalizedString("locTitle.Text"), dynamicDistributionGroupDelegation.DisplayName);

                sendAsAccounts.SetItems(dynamicDistributionGroupDelegation.SendAs);
                sendOnBehalfAccounts.SetItems(dynamicDistributionGroupDelegation.SendOnBehalf);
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
                // Both lists are read with SelectedState.All and sent unchanged; unlike the
                // delivery page, an account present in both lists is not refused here.
                var sendAs = sendAsAccounts.GetItems(SelectedState.All);
                var sendOnBehalf = sendOnBehalfAccounts.GetItems(SelectedState.All);

                var dynamicDistributionGroupDelegation = new ExchangeDynamicDistributionGroupDelegation
                {
                    Id = PanelRequest.DynamicDistributionGroupId,
                    SendAs = sendAs,
                    SendOnBehalf = sendOnBehalf
                };
                // A false result means the update was not applied, while exceptions from the call
                // fall to the catch below and are shown with the same key.
                var res = ES.Services.ExchangeServer.UpdateDynamicDistributionGroupDelegation(PanelRequest.ItemID, dynamicDistributionGroupDelegation);
                if (!res)
                {
                    messageBox.ShowErrorMessage(UpdateDynamicDistributionGroupMessageKey);
                    return;
                }
                // Redirecting only after a true result keeps the user on the form when the save
                // failed.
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
