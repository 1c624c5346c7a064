/*
 * Shows and saves the message-approval settings of one dynamic distribution group: whether
 * moderation is on, who moderates, who may send without approval and when moderation notifications
 * go out. On the first request, BindForm loads these for the request's ItemID and group id,
 * setting the checkbox, both account lists and the notification radio buttons.
 * SetModerationBlockedDisplay shows or hides the moderation block from the checkbox state, both
 * after loading and whenever the checkbox changes. SaveFormData validates, requires at least one
 * moderator when moderation is on, maps the radio buttons back to a flag and sends the update.
 */
using System;
using System.Collections.Generic;
using TalleRex.Portal.UserControls;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.Portal.ExchangeServer
{
    public partial class ExchangeDynamicDistributionGroupEditMessageApproval : TalleRexModuleBase
    {
        private const string UpdateDynamicDistributionGroupMessageKey = "EXCHANGE_UPDATE_DYNAMIC_DISTRIBUTION_MESSAGE_APPROVAL";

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

        /// <summary>
        /// Runs on each change of the checkbox, so the moderation block follows its state without a
        /// save.
        /// </summary>
        protected void scbModerationEnabled_CheckedChanged(object sender, EventArgs e)
        {
            this.SetModerationBlockedDisplay();
        }

        private void BindForm()
        {
            try
            {
                var dynamicDistributionGroupMessageApproval = ES.Services.ExchangeServer.GetDynamicDistributionGroupMessageApproval(PanelRequest.ItemID, PanelRequest.DynamicDistributionGroupId.ToString());
                locTitle.Text = string.Format(GetLocalizedString("locTitle.Text"), dynamicDistributionGroupMessageApproval.DisplayName);
                // General section
                scbModerationEnabled.Checked = dynamicDistributionGroupMessageApproval.ModerationEnabled;

                // Message Approval section
                groupModeratorsAccounts.SetItems(dynamicDistributionGroupMessageApproval.ModeratedBy);
                sendersAccountsWithoutApproval.SetItems(dynamicDistributionGroupMessageApproval.BypassModerationFromSendersOrMembers);
                // Each radio is checked only if the loaded flag equals its value, so a flag
                // matching none of Always, Internal or Never leaves all three unchecked.
                rbModerationNotificationsAlways.Checked = dynamicDistributionGroupMessageApproval.SendModerationNotifications == ExchangeDynamicDistributionGroupTransportModerationNotificationFlags.Always;
                rbModerationNotificationsInternal.Checked = dynamicDistributionGroupMessageApproval.SendModerationNotifications == ExchangeDynamicDistributionGroupTransportModerationNotificationFlags.Internal;
                rbModerationNotificationsNever.Checked = dynamicDistributionGroupMessageApproval.SendModerationNotifications == ExchangeDynamicDistributionGroupTransportModerationNotificationFlags.Never;
                // Must come after the checkbox is set, since the display is derived from its
                // Checked value.
                this.SetModerationBlockedDisplay();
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
                var moderatedBy = groupModeratorsAccounts.GetItems(SelectedState.All);
                var bypassModerationFromSendersOrMembers = sendersAccountsWithoutApproval.GetItems(SelectedState.All);
                // With moderation on and an empty moderator list (Count 0), a warning is shown and
                // nothing is sent; with moderation off, an empty list passes.
                if (scbModerationEnabled.Checked && moderatedBy.Count < 1)
                {
                    messageBox.ShowWarningMessage("EXCHANGE_UPDATE_DYNAMIC_DISTRIBUTION_MESSAGE_APPROVAL_REQUIRED_MODERATOR");
                    return;
                }
                var messageApproval = new ExchangeDynamicDistributionGroupMessageApproval
                {
                    Id = PanelRequest.DynamicDistributionGroupId,
                    ModeratedBy = moderatedBy,
                    BypassModerationFromSendersOrMembers = bypassModerationFromSendersOrMembers,
                    ModerationEnabled = scbModerationEnabled.Checked
                };
                // Radios are checked in the order Always, then Internal, with Never as the
                // fallback, so a form with no radio checked saves Never.
                if (this.rbModerationNotificationsAlways.Checked)
                {
                    messageApproval.SendModerationNotifications = ExchangeDynamicDistributionGroupTransportModerationNotificationFlags.Always;
                }
                else if (this.rbModerationNotificationsInternal.Checked)
                {
                    messageApproval.SendModerationNotifications = ExchangeDynamicDistributionGroupTransportModerationNotificationFlags.Internal;
                }
                else
                {
                    messageApproval.SendModerationNotifications = ExchangeDynamicDistributionGroupTransportModerationNotificationFlags.Never;
                }
                // The moderator and bypass lists are sent even when moderation is off.
                var res = ES.Services.ExchangeServer.UpdateDynamicDistributionGroupMessageApproval(PanelRequest.ItemID, messageApproval);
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

        /// <summary>
        /// Only the CSS display value changes: hiding leaves the block's controls rendered, and
        /// SaveFormData still reads their lists whatever the checkbox says.
        /// </summary>
        private void SetModerationBlockedDisplay()
        {
            if (scbModerationEnabled.Checked)
            {
                // Removing the display entry restores the block's default display instead of
                // setting a fixed one.
                moderationBlock.Style.Remove("display");
            }
            else
            {
                moderationBlock.Style.Add("display", "none");
            }
        }
    }
}
