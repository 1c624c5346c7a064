/*
 * Shows and saves the delivery-management settings of one dynamic distribution group: whether
 * senders must be authenticated, and which accounts are accepted or rejected. On the first
 * request, BindForm loads these settings for the request's ItemID and group id. It fills the
 * title, the two sender radio buttons and the accept and reject lists. Both update buttons go
 * through SaveFormData, which checks validation, refuses an account that appears in both lists,
 * sends the settings and then either redirects to the group list or shows a success message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Portal.UserControls;
using TalleRex.Providers.Common;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.Portal.ExchangeServer
{
    public partial class ExchangeDynamicDistributionGroupEditDeliveryManagement : TalleRexModuleBase
    {
        /// <summary>
        /// One resource key serves for the success message, the refused-update message and the
        /// exception message of a save, so all three outcomes are looked up under the same key.
        /// </summary>
        private const string UpdateDynamicDistributionGroupMessageKey = "EXCHANGE_UPDATE_DYNAMIC_DISTRIBUTION_GROUP_DELIVERY_MANAGEMENT";

        protected void Page_Load(object sender, EventArgs e)
        {
            // Binding only on the first request stops a postback from reloading server values over
            // what the user has edited before the button handlers run.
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
                var dynamicDistributionGroupDeliveryManagement = ES.Services.ExchangeServer.GetDynamicDistributionGroupDeliveryManagement(PanelRequest.ItemID, PanelRequest.DynamicDistributionGroupId.ToString());
                locTitle.Text = string.Format(GetLocalizedString("locTitle.Text"), dynamicDistributionGroupDeliveryManagement.DisplayName);
                // The two radio buttons are set as complements, but only rbOrgTypeInside is read
                // back on save, so it alone decides RequireSenderAuthenticationEnabled.
                rbOrgTypeInside.Checked = dynamicDistributionGroupDeliveryManagement.RequireSenderAuthenticationEnabled;
                rbOrgTypeInsideOutside.Checked = !dynamicDistributionGroupDeliveryManagement.RequireSenderAuthenticationEnabled;
                acceptAccounts.SetItems(dynamicDistributionGroupDeliveryManagement.AcceptAccounts);
                rejectAccounts.SetItems(dynamicDistributionGroupDeliveryManagement.RejectAccounts);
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
                var acceptList = acceptAccounts.GetItems(SelectedState.All);
                var rejectList = rejectAccounts.GetItems(SelectedState.All);
                // Accounts are matched by AccountName through the lambda given to the comparer.
                // For example, accept {alice, bob} and reject {bob} intersect in bob, so nothing
                // is sent.
                if (acceptList.Intersect(rejectList, new EqualityComparer<ExchangeAccount, string>(x => x.AccountName)).Any())
                {
                    // In this items were duplicated between two lists => show users error.
                    messageBox.ShowErrorMessage("EXCHANGE_UPDATE_DELIVERY_MANAGEMENT_CONFLICT");
                    return;
                }

                var deliveryManagement = new ExchangeDynamicDistributionGroupDeliveryManagement
                {
                    Id = PanelRequest.DynamicDistributionGroupId,
                    RequireSenderAuthenticationEnabled = rbOrgTypeInside.Checked,
                    AcceptAccounts = acceptList,
                    RejectAccounts = rejectList
                };
                var res = ES.Services.ExchangeServer.UpdateDynamicDistributionGroupDeliveryManagement(PanelRequest.ItemID, deliveryManagement);
                // A false result means the service did not apply the update, and the method stops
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
            // Uses EditUrl to build a link to the dynamic_distribution_lists control, carrying the
            // current ItemID and a SpaceID taken from the package id, e.g. SpaceID=7 for package
            // 7.
            Response.Redirect(EditUrl("ItemID", PanelRequest.ItemID.ToString(), "dynamic_distribution_lists",new [] { $"SpaceID={PanelSecurity.PackageId}"}));
        }

    }
}
