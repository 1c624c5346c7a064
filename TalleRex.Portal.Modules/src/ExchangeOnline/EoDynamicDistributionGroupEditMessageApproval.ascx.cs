/*
 * Loads and saves the message-approval (moderation) settings of one dynamic distribution group.
 * These are the on/off flag, the moderators, the senders who bypass moderation, and when
 * moderation notifications are sent. BindForm fills the controls on the first request. Toggling
 * the moderation checkbox posts back and shows or hides the moderation block through
 * SetModerationBlockedDisplay. SaveFormData requires at least one moderator when moderation is on,
 * maps the notification radio buttons to one flag, and sends everything in a single update. The
 * exit variant and the close button return to the group list page.
 */
using TalleRex.Portal.UserControls;
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.Providers;
using TalleRex.Providers.Common;
using TalleRex.WebPortal;
using TalleRex.Providers.ExchangeOnlineServices;

namespace TalleRex.Portal.ExchangeOnline
{
    public partial class EoDynamicDistributionGroupEditMessageApproval : TalleRexModuleBase
    {

        #region Constants

        /// <summary>
        /// Keeps formatted message key for the messages on the dynamic distribution group update process
        /// </summary>
        private const string UpdateDynamicDistributionGroupMessageKey = "EO_UPDATE_DYNAMIC_DISTRIBUTION_MESSAGE_APPROVAL";

        #endregion

        #region Pages

        protected void Page_Load(object sender, EventArgs e)
        {
            // Binding only on the first request keeps posted edits, including the checkbox state
            // that the CheckedChanged handler relies on.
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

        protected void btnClose_Click(object sender, EventArgs e)
        {
            RedirectToDynamicDistributionGroups();
        }

        /// <summary>
        /// On the checkbox's postback, only the block's visibility changes; the lists and radio
        /// buttons keep their posted values.
        /// </summary>
        protected void scbModerationEnabled_CheckedChanged(object sender, EventArgs e)
        {
            SetModerationBlockedDisplay();
        }
        
        #endregion

        #region Private Methods

        private void BindForm()
        {
            try
            {
                var dynamicDistributionGroup = ES.Services.ExchangeOnline.GetDynamicDistributionGroupMessageApproval(PanelRequest.ItemID, PanelRequest.DynamicDistributionGroupId.ToString());
                
                // The localized title text is formatted with the display name as its only
                // argument.
                locTitle.Text = String.Format(GetLocalizedString(nameof(this.locTitle) + ".Text"), dynamicDistributionGroup.DisplayName);
                scbModerationEnabled.Checked = dynamicDistributionGroup.ModerationEnabled;
                groupModeratorsAccounts.SetItems(dynamicDistributionGroup.ModeratedBy);
                sendersAccountsWithoutApproval.SetItems(dynamicDistributionGroup.BypassModerationFromSendersOrMembers);
                // Each notification radio button is checked only when the stored flag equals its
                // value. If the flag matches none of the three, all stay unchecked, and a later
                // save then falls to Never.
                rbModerationNotificationsAlways.Checked = dynamicDistributionGroup.SendModerationNotifications == ExchangeOnlineDynamicDistributionGroupTransportModerationNotificationFlags.Always;
                rbModerationNotificationsInternal.Checked = dynamicDistributionGroup.SendModerationNotifications == ExchangeOnlineDynamicDistributionGroupTransportModerationNotificationFlags.Internal;
                rbModerationNotificationsNever.Checked = dynamicDistributionGroup.SendModerationNotifications == ExchangeOnlineDynamicDistributionGroupTransportModerationNotificationFlags.Never;

                // This call comes after the checkbox is set, so on first display the block's
                // visibility matches the stored flag.
                SetModerationBlockedDisplay();
            }
            catch (Exception ex)
            {
                // On failure the error is shown, and the moderation block keeps whatever
                // visibility it had before.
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
                // Both lists are read before the moderator check, so the check counts the
                // moderators currently in the control.
                List<ExchangeOnlineAccount> moderatedBy = groupModeratorsAccounts.GetItems(SelectedState.All);
                List<ExchangeOnlineAccount> bypassModerationFromSendersOrMembers = sendersAccountsWithoutApproval.GetItems(SelectedState.All);

                // Moderation turned on with an empty moderator list gets a warning, and nothing is
                // sent. With moderation off, an empty list passes.
                if (scbModerationEnabled.Checked && moderatedBy.Count < 1)
                {
                    messageBox.ShowWarningMessage("EO_UPDATE_DYNAMIC_DISTRIBUTION_MESSAGE_APPROVAL_REQUIRED_MODERATOR");
                    return;
                }

                // The moderator and bypass lists are sent even when moderation is off.
                var dynamicDistributionGroup = new ExchangeOnlineDynamicDistributionGroupMessageApproval
                {
                    Id = PanelRequest.DynamicDistributionGroupId,
                    ModeratedBy = moderatedBy,
                    BypassModerationFromSendersOrMembers = bypassModerationFromSendersOrMembers,
                    ModerationEnabled = scbModerationEnabled.Checked
                };

                // The buttons are tested in order Always, then Internal, with Never as the
                // fallback when neither is checked.
                if (rbModerationNotificationsAlways.Checked)
                {
                    dynamicDistributionGroup.SendModerationNotifications = ExchangeOnlineDynamicDistributionGroupTransportModerationNotificationFlags.Always;
                }
                else if(rbModerationNotificationsInternal.Checked)
                {
                    dynamicDistributionGroup.SendModerationNotifications = ExchangeOnlineDynamicDistributionGroupTransportModerationNotificationFlags.Internal;
                }
                else
                {
                    dynamicDistributionGroup.SendModerationNotifications = ExchangeOnlineDynamicDistributionGroupTransportModerationNotificationFlags.Never;
                }

                var result = ES.Services.ExchangeOnline.UpdateDynamicDistributionGroupMessageApproval(PanelRequest.ItemID, dynamicDistributionGroup);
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
            // The return URL keeps the current ItemID and the SpaceID from
            // PanelSecurity.PackageId.
            Response.Redirect(EditUrl("ItemID", PanelRequest.ItemID.ToString(), "eo_dynamic_distribution_lists", $"SpaceID={PanelSecurity.PackageId}"));
        }

        /// <summary>
        /// Hiding adds an inline display:none style to the block. Showing removes that inline style
        /// instead of setting a value, so the element falls back to its stylesheet display.
        /// </summary>
        private void SetModerationBlockedDisplay()
        {
            if (scbModerationEnabled.Checked)
            {
                moderationBlock.Style.Remove("display");
                return;
            }

            moderationBlock.Style.Add("display", "none");
        }

        #endregion
    }
}
