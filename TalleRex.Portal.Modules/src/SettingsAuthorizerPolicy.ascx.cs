/*
 * Edits a user's authorizer policy: the chosen authorizer peers, the available hours and, for
 * users in the User role only, two switches. BindSettings and SaveSettings form the
 * editor-interface pair and use the same setting keys; both skip the switches when the selected
 * user's role is not User. The hours dropdown is filled in its DataBinding handler, which selects
 * the key held in the hidden SelectedHours field, so that field must be set before DataBind is
 * called.
 */
using System;
using System.Linq;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Portal.Documentation.Tags;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls;

namespace TalleRex.Portal
{
    public class SettingsAuthorizerPolicy : TalleRexControlBase, IUserSettingsEditorControl
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected SimpleMessageBox messageBox;
        protected Label lblAuthorizerPeer;
        protected TagSelector authorizerPeer;
        protected Label lblAvailableHours;
        protected HiddenField SelectedHours;
        protected BootstrapDropDownList ddlAvailableHours;
        protected HtmlGenericControl Settings;
        protected Label lblEnableAuthorizePeer;
        protected SimpleCheckBox chkEnableAuthorizePeer;
        protected HtmlGenericControl SettingsAuthorizationMessage;
        protected Label lblAuthorizationMessage;
        protected SimpleCheckBox chkAuthorizationMessage;

        protected void Page_Load(object sender, EventArgs e)
        {
            this.ModuleTitleName("SettingsAuthorizerPolicy");
        }

        #region IUserSettingsEditorControl Members

        public void BindSettings(UserSettings settings)
        {
            // A missing value becomes an empty string, which splits into a single empty entry
            // rather than an empty list. "3,7", for example, gives "3" and "7".
            var authorizerPeerString = settings["DocumentationAuthorizerPeer"] == null ? "" : settings["DocumentationAuthorizerPeer"];
            var authorizerPeerArray = authorizerPeerString.Split(',');
            authorizerPeer.SelectedTagItemModels = authorizerPeerArray.ToList<string>();
            // Only the User role gets the switches. For other roles the section is hidden, and
            // SaveSettings leaves those two keys untouched.
            if (PanelSecurity.SelectedUser.Role == UserRole.User)
            {
                Settings.Visible = true;
                // Convert.ToBoolean returns false for a null value and throws for text that is not
                // a boolean.
                var isEnabled = Convert.ToBoolean(settings["DocumentationEnableOverrideAuthorizerPeer"]);
                chkEnableAuthorizePeer.Checked = isEnabled;
                chkAuthorizationMessage.Checked = Convert.ToBoolean(settings["DocumentationAllowToDisableSendingAuthorizationMes"]);
            }
            else
            {
                Settings.Visible = false;
            }
            // Must be set before DataBind, because the DataBinding handler compares each key with
            // it to choose the selected item.
            this.SelectedHours.Value = settings["DocumentationAuthorizerAvailableHours"];
            this.ddlAvailableHours.DataBind();
        }

        /// <summary>
        /// For each user returned by GetUsersWithPeers, appends "," plus that user's
        /// "DocumentationAuthorizerPeer" value when one exists. Values "3,7" and "9" give ",3,7,9",
        /// and the result starts with a comma whenever anything was added. With no values the
        /// result is an empty string.
        /// </summary>
        public string getAuthorizePeerSettingsFromOtherUsers(UserSettings settings)
        {
            var otherUsersAuthorizerPolicySettings = "";
            foreach (var otherUsers in ES.Services.Users.GetUsersWithPeers(settings.UserId, false, false))
            {
                var otherUserSettings = ES.Services.Users.GetUserSettings(otherUsers.UserId, "AuthorizerPolicy");
                if (otherUserSettings["DocumentationAuthorizerPeer"] != null)
                {
                    otherUsersAuthorizerPolicySettings = otherUsersAuthorizerPolicySettings + "," + otherUserSettings["DocumentationAuthorizerPeer"];
                }

            }
            return otherUsersAuthorizerPolicySettings;
        }

        public void SaveSettings(UserSettings settings)
        {
            var authorizerPeerModels = authorizerPeer.GetSelectedTagItemModels;
            // Peers are stored as their Ids joined by commas, the same format BindSettings splits.
            settings["DocumentationAuthorizerPeer"] = String.Join(",", authorizerPeerModels.Select(p => p.Id).ToArray());
            if (PanelSecurity.SelectedUser.Role == UserRole.User)
            {
                settings["DocumentationEnableOverrideAuthorizerPeer"] = this.chkEnableAuthorizePeer.Checked.ToString();
                settings["DocumentationAllowToDisableSendingAuthorizationMes"] = this.chkAuthorizationMessage.Checked.ToString();
            }

            // Stores the selected hours key with surrounding spaces trimmed.
            settings["DocumentationAuthorizerAvailableHours"] = this.ddlAvailableHours.SelectedValue.Trim();
        }

        /// <summary>
        /// Rebuilds the items from the helper dictionary on every bind. Errors are shown in the
        /// message box instead of being thrown.
        /// </summary>
        protected void ddlAvailableHours_OnDataBinding(object sender, EventArgs e)
        {
            try
            {
                var addresses = DocumentationHelper.GetAvailableHoursDictionary();
                var dropDown = (BootstrapDropDownList)sender;
                dropDown.Items.Clear();

                foreach (var address in addresses)
                {
                    dropDown.Items.Add(new ListItem { Value = address.Key, Text = address.Value, Selected = (address.Key == this.SelectedHours.Value) });
                }

            }
            catch (Exception ex)
            {
                this.messageBox.ShowErrorMessage("An error has occurred. Try to retry the request.", ex);
            }
        }
        #endregion

    }
}
