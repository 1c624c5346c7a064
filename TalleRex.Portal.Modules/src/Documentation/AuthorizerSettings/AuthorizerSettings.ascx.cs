/*
 * Edits the "AuthorizerPolicy" user settings, which hold an authorizer peer list and a flag for
 * switching off authorization messages. On first load, BindSettings reads the organization-level
 * policy and decides which controls may be edited. The stored values for the selected user, or
 * else for the effective user, then fill the tag selector and the checkbox. Update writes both
 * values back for the selected user as a comma-joined id list and a "True"/"False" string, the
 * forms Page_Load splits and parses. The save buttons redirect or stay according to its result.
 */
using System;
using System.Linq;
using TalleRex.Portal.Code.Framework;
using TalleRex.EnterpriseServer.Base.Util;

namespace TalleRex.Portal.Documentation.AuthorizerSettings
{
    public partial class AuthorizerSettings : TalleRexModuleBase
    {
        /// <summary>
        /// Page load.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Any exception from the service calls or conversions below ends here and is shown
            // with its full details in the message box.
            try
            {
                // Controls are filled only on the first request, so a postback keeps what the user
                // changed instead of reloading stored values.
                if (!IsPostBack)
                {
                    locTitle.Text = string.Format("Edit Organization Authorizer Settings");

                    BindSettings();

                    // Loading for admin is switched on here for the user with id 1;
                    // BindSettings, called just above, may already have switched it on for an
                    // Administrator role, and this line keeps that.
                    authorizerPeer.IsLoadForAdmin = authorizerPeer.IsLoadForAdmin || PanelSecurity.LoggedUserId == 1;

                    // The selected user's own record comes first; when the service returns null
                    // for it, the effective user's record is shown until Update stores values
                    // under the selected user.
                    UserSettings docSettings = ES.Services.Users.GetUserSettings(PanelSecurity.SelectedUserId, "AuthorizerPolicy") ??
                        ES.Services.Users.GetUserSettings(PanelSecurity.EffectiveUserId, "AuthorizerPolicy");
                    
                    // The checkbox is read only inside this branch, so with no stored peer list it
                    // keeps its markup state. For a stored value "4,9" the selector gets the ids
                    // "4" and "9".
                    if (!string.IsNullOrEmpty(docSettings["DocumentationAuthorizerPeer"]))
                    {
                        authorizerPeer.SelectedTagItemModels = docSettings["DocumentationAuthorizerPeer"]
                            .Split(',').ToList();
                        chkDisableAuthorizationMessage.Checked = Convert.ToBoolean(docSettings["DocumentationDisableSendingAuthorizationMessage"]);
                    }
                }
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage(string.Format("Error: {0} {1}", ex.Message, ex));
            }
        }

        /// <summary>
        /// Save and exit.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnSaveExit_Click(object sender, EventArgs e)
        {
            // Update or insert data.
            if (Update())
                RedirectToBrowsePage();
        }

        /// <summary>
        /// Back.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnCancel_Click(object sender, EventArgs e)
        {
            RedirectToBrowsePage();
        }

        /// <summary>
        /// Save.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnSave_Click(object sender, EventArgs e)
        {
            Update();
        }

        /// <summary>
        /// Bind editable settings.
        /// </summary>
        private void BindSettings()
        {
            // User 1 reads its own policy; any other effective user reads the policy of its owner.
            int orgId = PanelSecurity.EffectiveUserId == 1 ? 1 : ES.Services.Users.GetUserById(PanelSecurity.EffectiveUserId).OwnerId;
            var setting = ES.Services.Users.GetSettingsFromOtherUser(orgId, "AuthorizerPolicy");
            if (setting != null)
            {
                // Convert.ToBoolean gives false for a null string, so a missing flag hides the
                // message option.
                divAuthMess.Visible = Convert.ToBoolean(setting["DocumentationAllowToDisableSendingAuthorizationMes"]);

                bool IsAllowOverrideAuthorizer = Convert.ToBoolean(setting["DocumentationEnableOverrideAuthorizerPeer"]);
                // When overriding is allowed, everything is enabled and the method returns early,
                // so the administrator branch below is skipped and IsLoadForAdmin is not set here.
                if (IsAllowOverrideAuthorizer)
                {
                    Settings.Enabled = true;
                    authorizerPeer.EnableDdl(true);
                    chkDisableAuthorizationMessage.Enabled = true;
                    return;
                }
            }

            // Without an override, administrators may still edit, though the checkbox's enabled
            // state is left as it was; other users get a read-only form.
            if (PanelSecurity.LoggedUser.Role == UserRole.Administrator)
            {
                Settings.Enabled = true;
                authorizerPeer.EnableDdl(true);
                authorizerPeer.IsLoadForAdmin = true;
            }
            else
            {
                Settings.Enabled = false;
                authorizerPeer.EnableDdl(false);
                chkDisableAuthorizationMessage.Enabled = false;
            }
        }

        /// <summary>
        /// Update.
        /// </summary>
        /// <returns></returns>
        private bool Update()
        {
            try
            {
                // A fresh settings object is sent, so only these two keys are written, and always
                // for the selected user.
                UserSettings docSettings = new UserSettings();
                docSettings.UserId = PanelSecurity.SelectedUserId;
                docSettings.SettingsName = "AuthorizerPolicy";

                var items = authorizerPeer.GetSelectedTagItemModels;

                // Ids are joined with commas, e.g. ids 4 and 9 become "4,9"; an empty selection
                // stores an empty string, which Page_Load treats as nothing stored.
                docSettings["DocumentationAuthorizerPeer"] = string.Join(",", items.Select(p => p.Id));
                // bool.ToString gives "True" or "False", which Convert.ToBoolean in Page_Load
                // reads back.
                docSettings["DocumentationDisableSendingAuthorizationMessage"] = chkDisableAuthorizationMessage.Checked.ToString();
                ES.Services.Users.UpdateUserSettings(docSettings);

                return true;
            }
            catch (Exception ex)
            {
                // The false return keeps btnSaveExit_Click from redirecting, so the error stays
                // visible.
                messageBox.ShowErrorMessage("An error occurred while save settings. Try again later.", ex);
            }
            return false;
        }
    }
}
