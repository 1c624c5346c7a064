/*
 * Edits photo storage settings (an enable flag, available hours and an Azure Blob connection
 * string) and manages a list of system albums kept in the selected user's separate
 * "PhotosSystemAlbums" settings group. BindSettings puts a fixed mask into the password box
 * instead of the stored connection string. SaveSettings overwrites the stored value only when the
 * box holds something other than that mask. Each album is stored under the key
 * "DocumentationSystemAlbum_<name>" with the name as its value. Add, update and delete each read
 * the group, write a whole group back through UpdateUserSettings and rebind the grid, while view
 * state carries the key being edited between postbacks.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.Extensions;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls;

namespace TalleRex.Portal
{
    public class SettingsAzureBlobConnectionPolicy : TalleRexControlBase, IUserSettingsEditorControl
    {
        /// <summary>
        /// Shown in place of a stored connection string. SaveSettings also uses it to tell an
        /// untouched box from a new value.
        /// </summary>
        private const string PasswordTemplate = "********";

        protected SimpleMessageBox messageBox;
        protected HtmlGenericControl Settings;
        protected Label lblEnablePhotos;
        protected SimpleCheckBox chkEnablePhotos;
        protected Label lblAzureBlobConnection;
        protected PasswordControl txtAzureBlobConnection;
        protected Label lblAvailableHours;
        protected HiddenField SelectedHours;
        protected BootstrapDropDownList ddlAvailableHours;
        protected CollapsiblePanel secSystemAlbums;
        protected Panel SystemAlbums;
        protected GridView gvServiceLevels;
        protected Label lblsystemAlbumName;
        protected TextBox txtSystemAlbumName;
        protected RequiredFieldValidator valRequireSystemAlbumName;
        protected SimpleButton btnAddSystemAlbum;
        protected SimpleButton btnUpdateSystemAlbum;
        
        protected void Page_Load(object sender, EventArgs e)
        {
            this.ModuleTitleName("SettingsAzureBlobConnectionPolicy");
        }
        
        public void BindSettings(UserSettings settings)
        {
            var connectionString = settings["DocumentationAzureBlobConnection"];

            // With no stored string the box gets no value, so saving writes whatever the user
            // typed, even an empty string.
            if (!string.IsNullOrEmpty(connectionString))
            {
                // set password box value attribute
                this.txtAzureBlobConnection.Attributes.Add("value", PasswordTemplate);
            }

            // A missing value converts to false.
            this.chkEnablePhotos.Checked = Convert.ToBoolean(settings["DocumentationEnablePhotos"]);
            this.SelectedHours.Value = settings["DocumentationPhotosAvailableHours"];
            // SelectedHours is set first because the DataBinding handler compares each key with
            // it.
            this.ddlAvailableHours.DataBind();
            this.BindSystemAlbums();
        }

        public void SaveSettings(UserSettings settings)
        {
            settings["DocumentationEnablePhotos"] = this.chkEnablePhotos.Checked.ToString();
            settings["DocumentationPhotosAvailableHours"] = this.ddlAvailableHours.SelectedValue.Trim();
            // save connection settings
            if (this.txtAzureBlobConnection.Text != PasswordTemplate)
            {
                settings["DocumentationAzureBlobConnection"] = this.txtAzureBlobConnection.Text;
            }
        }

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

        /// <summary>
        /// Validates only the "CreateSystemAlbums" group, so other validators on the page do not
        /// block adding an album.
        /// </summary>
        public void btnAddServiceLevel_Click(object sender, EventArgs e)
        {
            Page.Validate("CreateSystemAlbums");

            if (!Page.IsValid)
            {
                return;
            }

            var userSettings = ES.Services.Users.GetUserSettings(PanelSecurity.SelectedUserId, "PhotosSystemAlbums");

            // When the group does not exist yet, a new one is created for the selected user,
            // holding just this album.
            if (userSettings == null)
            {
                userSettings = new UserSettings
                {
                    UserId = PanelSecurity.SelectedUserId,
                    SettingsName = "PhotosSystemAlbums",
                    ["DocumentationSystemAlbum_" + this.txtSystemAlbumName.Text] = this.txtSystemAlbumName.Text,
                };
            }
            else
            {
                // The name is part of the key, so adding a name again writes to the same key.
                userSettings["DocumentationSystemAlbum_" + this.txtSystemAlbumName.Text] = this.txtSystemAlbumName.Text;
            }

            var serviceLevelsResult = ES.Services.Users.UpdateUserSettings(userSettings);

            if (serviceLevelsResult < 0)
            {
                this.messageBox.ShowErrorMessage("PHOTOS_POLICY_UPDATE");
                return;
            }

            // Clearing the box before rebinding also returns the buttons to add mode in
            // BindSystemAlbums.
            this.txtSystemAlbumName.Text = string.Empty;
            this.BindSystemAlbums();
        }

        protected void btnUpdateServiceLevel_Click(object sender, EventArgs e)
        {
            Page.Validate("CreateSystemAlbums");

            if (!Page.IsValid)
            {
                return;
            }

            // Without a stored key, which the grid's Edit command sets, the update does nothing.
            if (this.ViewState["AlbumPropertyName"] == null)
            {
                return;
            }

            var currentAlbumName = (string)this.ViewState["AlbumPropertyName"];

            var userSettings = ES.Services.Users.GetUserSettings(PanelSecurity.SelectedUserId, "PhotosSystemAlbums");
            if (userSettings == null)
            {
                this.messageBox.ShowErrorMessage("NOT_ALBUM_SETTINGS");
                return;
            }

            // The update works as a rename: the old key is dropped from a copy and the new name is
            // added. Editing "DocumentationSystemAlbum_Trips" to "Holidays", for example, leaves
            // "DocumentationSystemAlbum_Holidays" in its place.
            var newUserSettings = CreateNewSettingsFromExisting(userSettings, currentAlbumName);
            newUserSettings["DocumentationSystemAlbum_" + this.txtSystemAlbumName.Text] = this.txtSystemAlbumName.Text;

            var serviceLevelsResult = ES.Services.Users.UpdateUserSettings(newUserSettings);

            if (serviceLevelsResult < 0)
            {
                this.messageBox.ShowErrorMessage("PHOTOS_POLICY_UPDATE");
                return;
            }

            this.txtSystemAlbumName.Text = string.Empty;
            this.BindSystemAlbums();
        }

        private void BindSystemAlbums()
        {
            var userSettings = ES.Services.Users.GetUserSettings(PanelSecurity.SelectedUserId, "PhotosSystemAlbums");
            if (userSettings == null)
            {
                this.messageBox.ShowErrorMessage("NOT_ALBUM_SETTINGS");
                return;
            }

            // Each settings entry is a key and value pair, bound to the grid as Key and Value
            // objects. When SettingsArray is null the grid is not rebound.
            if (userSettings.SettingsArray != null)
            {
                var keys = userSettings.SettingsArray.Select(s => new
                    {
                        Key = s[0],
                        Value = s[1]
                    }).ToArray();

                this.gvServiceLevels.DataSource = keys;
                this.gvServiceLevels.DataBind();
            }

            // Exactly one button is enabled: add when the box is empty, update when it holds text.
            this.btnAddSystemAlbum.Enabled = string.IsNullOrEmpty(this.txtSystemAlbumName.Text);
            this.btnUpdateSystemAlbum.Enabled = !string.IsNullOrEmpty(this.txtSystemAlbumName.Text);
        }

        protected void gvServiceLevels_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            // The command argument carries the settings key of the row, as used by both commands
            // below.
            var stringId = e.CommandArgument.ToString();

            var userSettings = ES.Services.Users.GetUserSettings(PanelSecurity.SelectedUserId, "PhotosSystemAlbums");

            switch (e.CommandName)
            {
                case "DeleteItem":
                    // Writes back a copy of the group without this key; the match ignores case.
                    var newUserSettings = CreateNewSettingsFromExisting(userSettings, stringId);

                    if (ES.Services.Users.UpdateUserSettings(newUserSettings) < 0)
                    {
                        this.messageBox.ShowErrorMessage("PHOTOS_POLICY_UPDATE");
                        return;
                    }

                    this.ViewState["AlbumPropertyName"] = null;
                    this.txtSystemAlbumName.Text = string.Empty;
                    this.BindSystemAlbums();
                    break;

                case "EditItem":
                    this.ViewState["AlbumPropertyName"] = stringId;
                    // Puts the album's name into the box and switches to update mode. The key
                    // stays in view state for btnUpdateServiceLevel_Click.
                    this.txtSystemAlbumName.Text = userSettings[stringId];
                    this.btnAddSystemAlbum.Enabled = false;
                    this.btnUpdateSystemAlbum.Enabled = true;
                    break;
            }
        }

        /// <summary>
        /// Copies every entry except the excluded key, compared ignoring case, into a new group for
        /// the selected user. Delete and rename both rely on this to remove an entry.
        /// </summary>
        private UserSettings CreateNewSettingsFromExisting(UserSettings userSettings, string excludeSetting)
        {
            var result = new UserSettings
            {
                UserId = PanelSecurity.SelectedUserId,
                SettingsName = "PhotosSystemAlbums"
            };

            foreach (var setting in userSettings.SettingsArray)
            {
                if (setting[0].Equals(excludeSetting, StringComparison.InvariantCultureIgnoreCase))
                {
                    continue;
                }

                result[setting[0]] = setting[1];
            }

            return result;
        }
    }
}
