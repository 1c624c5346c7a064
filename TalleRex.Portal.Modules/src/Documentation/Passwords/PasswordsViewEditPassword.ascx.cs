/*
 * Shows one password item for editing and saves it back. On the first load it checks view rights
 * and picks one of two layouts: a peer-access selector when the selected user is a server admin,
 * or separate user, location and device tag selectors otherwise. It then fills the selectors, the
 * description, the value and the privacy checkbox from GetPasswordById, and binds the access list.
 * Both save buttons check the description and call Update, which writes the item with its tags and
 * rewrites its access items; the buttons differ only in where they redirect afterwards. The
 * password value is fetched again only on demand, through lbShowPassword.
 */
using TalleRex.Portal.Code.Helpers;
using TalleRex.Portal.Code.Security;
using TalleRex.Portal.UserControls;
using TalleRex.EnterpriseServer.Base.Documentation.Access;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.Portal.Code.Framework.Documentation.Notes;

namespace TalleRex.Portal.Documentation.Passwords
{
    public partial class PasswordsViewEditPassword : TalleRexDocumentationModule
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Fields are filled only on the first GET. On postbacks the controls keep their posted
            // values, so the user's edits are not overwritten before the save handlers read them.
            if (!IsPostBack)
            {
                // When access is denied, CanView has already hidden the show-password link and
                // both save buttons, so returning here leaves an empty form that cannot be saved.
                if (!CanView())
                {
                    messageBox.ShowErrorMessage("You can't view this item.");
                    return;
                }

                try
                {
                    // Exactly one layout is active. Each selector's PrevenLoad is set opposite to
                    // its block's visibility, so a hidden selector is kept from loading. The notes
                    // selector is not toggled and appears in both layouts.
                    if (IsSelectedUserServerAdmin)
                    {
                        peerAccessMainBlock.Visible = true;
                        peerAccessMain.PrevenLoad = false;
                        usersTagBlock.Visible = false;
                        usersTag.PrevenLoad = true;
                        locationsTagBlock.Visible = false;
                        locationsTag.PrevenLoad = true;
                        devicesTagBlock.Visible = false;
                        devicesTag.PrevenLoad = true;
                    }
                    else
                    {
                        peerAccessMainBlock.Visible = false;
                        peerAccessMain.PrevenLoad = true;
                        usersTagBlock.Visible = true;
                        usersTag.PrevenLoad = false;
                        locationsTagBlock.Visible = true;
                        locationsTag.PrevenLoad = false;
                        devicesTagBlock.Visible = true;
                        devicesTag.PrevenLoad = false;
                    }

                    // CheckAvailableAccess returns an empty string when access is allowed and an
                    // error text otherwise. The text is shown and loading stops before the
                    // password is read.
                    var avalibleState = CheckAvailableAccess();
                    if (!string.IsNullOrEmpty(avalibleState))
                    {
                        messageBox.ShowErrorMessage(avalibleState);
                        return;
                    }

                    var password = ES.Services.Passwords.GetPasswordById(PasswordId);
                    
                    // For a server admin the user-side tags are the Peer tags, otherwise the User
                    // tags. Update reads them back from the selector chosen by the same
                    // IsSelectedUserServerAdmin test, so the two branches must stay in step.
                    var userTags = IsSelectedUserServerAdmin ? password.TagItemModels.Where(ti => ti.TagType == TagType.Peer).ToList() : password.TagItemModels.Where(ti => ti.TagType == TagType.User).ToList();
                    var locationsTags = password.TagItemModels.Where(ti => ti.TagType == TagType.Location).ToList();
                    var deviceTags = password.TagItemModels.Where(ti => ti.TagType == TagType.Device).ToList();
                    var notesTags = password.TagItemModels.Where(ti => ti.TagType == TagType.Note).ToList();

                    if (IsSelectedUserServerAdmin)
                    {
                        // Selectors take tag ids as strings. For example, a Location tag with
                        // TagTypeId 12 preselects "12" in locationsTag.
                        peerAccessMain.SelectedTagItemModels = userTags.Select(u => u.TagTypeId.ToString()).ToList();
                    }
                    else
                    {
                        usersTag.SelectedTagItemModels = userTags.Select(u => u.TagTypeId.ToString()).ToList();
                    }
                    locationsTag.SelectedTagItemModels = locationsTags.Select(u => u.TagTypeId.ToString()).ToList();
                    devicesTag.SelectedTagItemModels = deviceTags.Select(u => u.TagTypeId.ToString()).ToList();
                    notesTag.SelectedTagItemModels = notesTags.Select(u => u.TagTypeId.ToString()).ToList();


                    txtDescription.Text = password.Description;

                    // The value is placed in the password control without setting ShowValue.
                    // lbShowPassword_Click later sets ShowValue and reloads the value through
                    // GetPasswordValueById.
                    txtPassword.Text = password.Value;

                    chkIsPrivate.Checked = password.IsPrivate;

                    // For a private item, isPrivateValue is set to "1" and the existing access
                    // items become the editor's data source. For a public item the editor is
                    // seeded with the logged-in user instead. Update later rewrites access items
                    // from this same DataSource.
                    if (chkIsPrivate.Checked)
                    {
                        isPrivateValue.Value = "1";
                        AccessItem[] accessItems = ES.Services.AccessItems.GetAccessItemsByLinkedItemIdAndLinkedItemType(PasswordId, LinkedItemType.Password);
                        peerWithAccess1.DataSource = accessItems.ToList();

                    }
                    else
                    {
                        peerWithAccess1.AddLoggedUser();
                    }

                    peerWithAccess1.DataBind();

                    // An ItemId of 0 skips this block. Otherwise the location, device, note and
                    // user selectors are switched to IsOrg and given the item id; peerAccessMain
                    // is left unchanged.
                    if (ItemId != 0)
                    {
                        locationsTag.IsOrg = true;
                        locationsTag.ItemId = ItemId;

                        devicesTag.IsOrg = true;
                        devicesTag.ItemId = ItemId;

                        notesTag.IsOrg = true;
                        notesTag.ItemId = ItemId;

                        usersTag.IsOrg = true;
                        usersTag.ItemId = ItemId;
                    }

                    CreatePasswordsTitel(TagType);
                }
                catch (Exception ex)
                {
                    // Any failure while reading or binding ends here, and controls set before the
                    // failure keep their values.
                    messageBox.ShowErrorMessage("An error occurred while getting password for edit. Try again later.", ex);
                }
            }
        }

        /// <summary>
        /// Returns true only when CanViewItem allows the logged-in user on this password within the
        /// hours from GetAvailableHours. On a denial or an exception it hides the show-password
        /// link and both save buttons with one chained assignment, then returns false, so callers
        /// only need to stop or redirect.
        /// </summary>
        private bool CanView()
        {
            try
            {
                int availableHours = DocumentationHelper.GetAvailableHours();

                if (ES.Services.AccessItems.CanViewItem(PanelSecurity.LoggedUserId, TagType, TagTypeId, PasswordId, availableHours, LinkedItemType.Password, true))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("An error while open page.", ex);
            }

            lbShowPassword.Visible = buttonPanel.ButtonSaveVisible = buttonPanel.ButtonSaveExitVisible = false;
            return false;
        }
       
        private void CreatePasswordsTitel(TagType tType)
        {
            passwordsPageTitle.TitlePage = GetNotesTitlePage(tType);
            passwordsPageTitle.VisibleActionIcon = ActionIconTypes.Edit;
            passwordsPageTitle.TitleDisplayName = GetNotesTitleDisplayName(tType);
        }

        /// <summary>
        /// Keeps the user on this page. After a successful Update it reloads the current URL. If
        /// Update fails and the user can no longer view the item, it also reloads. If Update fails
        /// but viewing is still allowed, no redirect happens, so the error message from Update
        /// stays visible.
        /// </summary>
        protected void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                // A description of only spaces counts as empty, which matches the Trim applied in
                // Update.
                if (string.IsNullOrEmpty(txtDescription.Text.Trim()))
                {
                    messageBox.ShowErrorMessage("Type description text.");
                    return;
                }

                if (Update())
                {
                    Response.Redirect(GetCurrentUrl(), true);
                }
                else if (!CanView())
                {
                    Response.Redirect(VirtualPathUtility.ToAbsolute(CurrentUrl), true);
                }
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("An error occurred while save a password. Try again later.", ex);
            }
        }

        /// <summary>
        /// Works like btnSave_Click, except that a successful save returns to
        /// DocumentationHelper.ReturnUrl, which the grid sets to its own URL on every load.
        /// </summary>
        protected void btnSaveExit_Click(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(txtDescription.Text.Trim()))
                {
                    messageBox.ShowErrorMessage("Type description text.");
                    return;
                }

                if (Update())
                {
                    Response.Redirect(GetBackUrl(), true);
                }
                else if (!CanView())
                {
                    Response.Redirect(VirtualPathUtility.ToAbsolute(CurrentUrl), true);
                }
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("An error occurred while save a password. Try again later.", ex);
            }
        }

        /// <summary>
        /// Leaves without saving, so nothing posted is written.
        /// </summary>
        protected void btnCancel_Click(object sender, EventArgs e)
        {
            Response.Redirect(GetBackUrl(), true);
        }
        
        /// <summary>
        /// Returns false without writing anything when access is refused or the ValGroup validators
        /// fail. A service failure is shown as an error message and also returns false.
        /// </summary>
        private bool Update()
        {
            string accessMessage = CheckAvailableAccess();
            if (!string.IsNullOrEmpty(accessMessage))
            {
                messageBox.ShowErrorMessage(accessMessage);
                return false;
            }

            Page.Validate("ValGroup");

            if (!Page.IsValid)
            {
                return false;
            }

            try
            {
                var description = txtDescription.Text.Trim();

                var selectedUsers = IsSelectedUserServerAdmin ? peerAccessMain.GetSelectedTagItemModels : usersTag.GetSelectedTagItemModels;
                var selectedLocations = locationsTag.GetSelectedTagItemModels;
                var selectedDevices = devicesTag.GetSelectedTagItemModels;
                var selectedNotes = notesTag.GetSelectedTagItemModels;

                // The four selections are merged into one array and sent to
                // UpdatePasswordWithTags, together with the description, the privacy flag, the
                // editing user and the typed value.
                var addNewTagItemModels = new List<EnterpriseServer.Base.Documentation.Tags.TagItemModel>();
                addNewTagItemModels.AddRange(selectedUsers);
                addNewTagItemModels.AddRange(selectedLocations);
                addNewTagItemModels.AddRange(selectedDevices);
                addNewTagItemModels.AddRange(selectedNotes);

                ES.Services.Passwords.UpdatePasswordWithTags(PasswordId, description, chkIsPrivate.Checked, addNewTagItemModels.ToArray(), PanelSecurity.LoggedUserId, txtPassword.Text);

                // For a private item, all access items are deleted and then re-added, one per
                // entry in peerWithAccess1.DataSource. Each new item copies that entry's status,
                // dates, comment and available-hours settings.
                if (chkIsPrivate.Checked)
                {
                    ES.Services.AccessItems.DeleteAccessItemsByLinkedItemIdAndLinkedItemType(PasswordId, LinkedItemType.Password, PanelSecurity.LoggedUserId);

                    foreach (AccessItem accessItem in peerWithAccess1.DataSource)
                    {
                        // Each AddAccessItem call carries a single AccessItemModel for that
                        // entry's user. For example, three listed users give one delete call and
                        // three add calls.
                        AccessItemModel[] model = { new AccessItemModel() { AccessUserId = accessItem.AccessUserId } };

                        ES.Services.AccessItems.AddAccessItem(accessItem.AccessStatus, model, LinkedItemType.Password, PasswordId, accessItem.CreatedDate, accessItem.Comment, accessItem.UpdatedBy, accessItem.UpdatedDate, accessItem.SettedAccessAvailable, accessItem.ViewAvaialbleHours);
                    }
                }

                // Turning privacy off clears every access item for this password.
                if (!chkIsPrivate.Checked)
                {
                    ES.Services.AccessItems.DeleteAccessItemsByLinkedItemIdAndLinkedItemType(PasswordId, LinkedItemType.Password, PanelSecurity.LoggedUserId);
                }

                return true;
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("An error occurred while adding a password. Try again later.", ex);
            }

            return false;
        }
       
        private string GetBackUrl()
        {
            // VirtualPathUtility.ToAbsolute turns an app-relative path such as ~/x into a
            // root-relative one before the redirect.
            return VirtualPathUtility.ToAbsolute(DocumentationHelper.ReturnUrl);
        }

        private string GetCurrentUrl()
        {
            return VirtualPathUtility.ToAbsolute(CurrentUrl);
        }

        /// <summary>
        /// The value is fetched only when the user asks for it. The link then hides, so it cannot
        /// be used again in this view.
        /// </summary>
        protected void lbShowPassword_Click(object sender, EventArgs e)
        {
            try
            {
                txtPassword.ShowValue = true;
                txtPassword.Text = ES.Services.Passwords.GetPasswordValueById(PasswordId);
                lbShowPassword.Visible = false;
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("REQUEST_COMPLETE", ex);
            }
        }
    }
}
