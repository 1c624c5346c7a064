/*
 * Lets a user view and edit one stored password, along with its tags and its access list. On the
 * first load it checks access and view rights, and chooses which tag selectors to show based on
 * IsSelectedUserServerAdmin. It then fills the form from GetPasswordById and, for a private
 * password, loads the stored access items into the access editor. Save and Save & Exit reject an
 * empty description and then call Update. Update joins the tag selections into one array, sends
 * the typed value and rewrites the access items. After saving, CanView is checked again and the
 * page reloads if the user can no longer view it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using TalleRex.WebPortal.Code;
using TalleRex.Portal.Code.Framework.Documentation.Notes;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls;
using TalleRex.EnterpriseServer.Base.Documentation.Access;
using TalleRex.EnterpriseServer.Base.Documentation.Passwords;
using TalleRex.EnterpriseServer.Base.Documentation;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.Portal.Documentation.Tags;

namespace TalleRex.Portal.Documentation.Passwords
{
    public class PasswordsEditPassword : TalleRexDocumentationModule
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected HtmlInputHidden isPrivateValue;
        protected PageTitleControl passwordsPageTitle;
        protected SimpleMessageBox messageBox;
        protected Label lblDescription;
        protected TextBox txtDescription;
        protected Label lblPassword;
        protected PasswordControl txtPassword;
        protected LinkButton lbShowPassword;
        protected HtmlGenericControl peerAccessMainBlock;
        protected Label lblPasswordPeersTag;
        protected TagSelector peerAccessMain;
        protected HtmlGenericControl usersTagBlock;
        protected Label lblPasswordUsersTag;
        protected TagSelector usersTag;
        protected HtmlGenericControl locationsTagBlock;
        protected Label lblPasswordLocationsTag;
        protected TagSelector locationsTag;
        protected HtmlGenericControl devicesTagBlock;
        protected Label lblPasswordDevicesTag;
        protected TagSelector devicesTag;
        protected HtmlGenericControl divNotesTag;
        protected Label lblNotesTag;
        protected TagSelector notesTag;
        protected Label lblPasswordIsPrivate;
        protected SimpleCheckBox chkIsPrivate;
        protected Label lblPeersWithAccess;
        protected AccessItemsEditor peerWithAccess1;
        protected ItemButtonPanel buttonPanel;
        protected ValidationSummary valSummary;

        #region Protected methods

        protected void Page_Load(object sender, EventArgs e)
        {
            // This check runs on every request, postbacks included. A non-empty message stops
            // loading, but postback event handlers still fire afterwards.
            string error = CheckAvailableAccess();
            if (!string.IsNullOrEmpty(error))
            {
                messageBox.ShowErrorMessage(error);
                return;
            }

            // The form is filled only on the first request. On postback the controls keep their
            // posted values, so the save handlers read the user's edits rather than the stored
            // data.
            if (!IsPostBack)
            {
                if (!CanView())
                {
                    messageBox.ShowErrorMessage("You can't view this item.");
                    return;
                }

                try
                {
                    // Server admins get the single peer selector, and everyone else gets the user,
                    // location and device selectors. Each hidden selector gets PrevenLoad true and
                    // each shown one gets false. The notes selector is left as it is in both
                    // cases.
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

                    var password = ES.Services.Passwords.GetPasswordById(PasswordId);

                    // One list feeds both peer-style selectors: Peer tags for server admins and
                    // User tags otherwise. Both selectors receive the same ids, and only the
                    // visible one is shown.
                    var peersTag = IsSelectedUserServerAdmin ? password.TagItemModels.Where(ti => ti.TagType == TagType.Peer).ToList() : password.TagItemModels.Where(ti => ti.TagType == TagType.User).ToList();
                    var locationTags = password.TagItemModels.Where(ti => ti.TagType == TagType.Organization).ToList();
                    var deviceTags = password.TagItemModels.Where(ti => ti.TagType == TagType.Device).ToList();
                    var notesTag = password.TagItemModels.Where(ti => ti.TagType == TagType.Note).ToList();

                    // Selectors hold tag ids as strings, so a tag with TagTypeId 42 becomes "42".
                    peerAccessMain.SelectedTagItemModels = peersTag.Select(u => u.TagTypeId.ToString()).ToList();
                    usersTag.SelectedTagItemModels = peersTag.Select(u => u.TagTypeId.ToString()).ToList();
                    this.locationsTag.SelectedTagItemModels = locationTags.Select(u => u.TagTypeId.ToString()).ToList();
                    this.devicesTag.SelectedTagItemModels = deviceTags.Select(u => u.TagTypeId.ToString()).ToList();
                    this.notesTag.SelectedTagItemModels = notesTag.Select(u => u.TagTypeId.ToString()).ToList();

                    txtDescription.Text = password.Description;
                    txtPassword.Text = password.Value;
                    chkIsPrivate.Checked = password.IsPrivate;

                    if (chkIsPrivate.Checked)
                    {
                        // The hidden field is set to "1" only for a private password; for a public
                        // one it is left untouched.
                        isPrivateValue.Value = "1";
                        var accessItems = ES.Services.AccessItems.GetAccessItemsByLinkedItemIdAndLinkedItemType(PasswordId, (int)LinkedItemType.Password);
                        peerWithAccess1.DataSource = accessItems.ToList();
                    }
                    else
                    {
                        // A non-private password has no stored access items to show, so the editor
                        // starts with only the logged-in user.
                        peerWithAccess1.AddLoggedUser();
                    }
                    peerWithAccess1.DataBind();

                    var userInfo = ES.Services.Users.GetUserById(password.UserId);
                    // If the user lookup returns null, the null-conditional yields a title of
                    // "Edit password for " with nothing appended.
                    passwordsPageTitle.TitlePage = "Edit password for " + userInfo?.UserName;
                    passwordsPageTitle.TitleDisplayName = "";
                    passwordsPageTitle.VisibleActionIcon = ActionIconTypes.Edit;

                    // When users edit their own items, the selectors get ItemId 0. Otherwise each
                    // selector is scoped to the current org id with IsOrg set, and the out value
                    // of GetCurrentOrgId is discarded.
                    if (PanelSecurity.LoggedUserId == PanelSecurity.SelectedUserId)
                    {
                        this.usersTag.ItemId = 0;
                        this.locationsTag.ItemId = 0;
                        this.devicesTag.ItemId = 0;
                        this.notesTag.ItemId = 0;
                    }
                    else
                    {
                        this.usersTag.ItemId = Utils.GetCurrentOrgId(out _);
                        this.usersTag.IsOrg = true;
                        this.locationsTag.ItemId = Utils.GetCurrentOrgId(out _);
                        this.locationsTag.IsOrg = true;
                        this.devicesTag.ItemId = Utils.GetCurrentOrgId(out _);
                        this.devicesTag.IsOrg = true;
                        this.notesTag.ItemId = Utils.GetCurrentOrgId(out _);
                        this.notesTag.IsOrg = true;
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while loading becomes a message. Controls filled before the
                    // failure keep their values.
                    messageBox.ShowErrorMessage(
                        "An error occurred while getting password for edit. Try again later.", ex);
                }
            }
        }

        /// <summary>
        /// Returns true only when CanViewItem allows the logged-in user within the hours from
        /// GetAvailableHours. On denial or on an exception, it hides the show-password link and
        /// both save buttons, then returns false. Exceptions are shown in the message box, not
        /// rethrown.
        /// </summary>
        private bool CanView()
        {
            try
            {
                int availableHours = DocumentationHelper.GetAvailableHours();
                if (
                    ES.Services.AccessItems.CanViewItem(PanelSecurity.LoggedUserId, TagType,
                        TagTypeId, PasswordId, availableHours,
                        LinkedItemType.Password, true))
                {
                    return true;
                }
                lbShowPassword.Visible = buttonPanel.ButtonSaveVisible = buttonPanel.ButtonSaveExitVisible = false;
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage(
                    "An error while open page.", ex);
            }

            lbShowPassword.Visible = buttonPanel.ButtonSaveVisible = buttonPanel.ButtonSaveExitVisible = false;
            return false;
        }

        #endregion

        protected void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                // A whitespace-only description is rejected here, before Update trims the text
                // again for storage.
                if (string.IsNullOrEmpty(txtDescription.Text.Trim()))
                {
                    messageBox.ShowErrorMessage("Type description text.");
                    return;
                }

                // The result of Update is ignored here. The view right is re-checked because the
                // save rewrites the access items, and the page is reloaded through a redirect to
                // CurrentUrl when that right is gone.
                Update();

                if (!CanView()) { Response.Redirect(VirtualPathUtility.ToAbsolute(CurrentUrl)); }
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage(
                    "An error occurred while save a password. Try again later.", ex);
            }
        }

        protected void btnSaveExit_Click(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(txtDescription.Text.Trim()))
                {
                    messageBox.ShowErrorMessage("Type description text.");
                    return;
                }
                // The handler leaves for the passwords list only after a successful update. A
                // failed update instead re-checks the view right and reloads the page if it was
                // lost.
                if (Update())
                {
                    RedirectToPasswordsPage(PanelRequest.UserID);
                }
                else if (!CanView()) { Response.Redirect(VirtualPathUtility.ToAbsolute(CurrentUrl)); }
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage(
                    "An error occurred while save a password. Try again later.", ex);
            }
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            // Leaves without saving or validating anything.
            RedirectToPasswordsPage(PanelRequest.UserID);
        }

        private bool Update()
        {
            // This repeats the check from Page_Load because returning early there does not stop
            // postback event handlers from reaching this method.
            string accessMessage = CheckAvailableAccess();
            if (!string.IsNullOrEmpty(accessMessage))
            {
                messageBox.ShowErrorMessage(accessMessage);
                return false;
            }

            // Only validators in "ValGroup" are run. A failure returns false without a message box
            // entry.
            Page.Validate("ValGroup");
            if (!Page.IsValid)
                return false;

            try
            {
                var description = txtDescription.Text.Trim();
                // The selector choice mirrors the loading logic: the peer selector for server
                // admins and the users selector otherwise.
                List<TagItemModel> peersTag = IsSelectedUserServerAdmin ? peerAccessMain.GetSelectedTagItemModels : this.usersTag.GetSelectedTagItemModels;
                List<TagItemModel> locationsTag = this.locationsTag.GetSelectedTagItemModels;
                List<TagItemModel> devicesTag = this.devicesTag.GetSelectedTagItemModels;
                List<TagItemModel> notesTag = this.notesTag.GetSelectedTagItemModels;


                // All selections are joined into one list in this order: peers, locations,
                // devices, notes. It is sent as a single array.
                List<TagItemModel> tagItems = new List<TagItemModel>();
                tagItems.AddRange(peersTag);
                tagItems.AddRange(locationsTag);
                tagItems.AddRange(devicesTag);
                tagItems.AddRange(notesTag);

                // The value sent is whatever txtPassword currently holds.
                ES.Services.Passwords.UpdatePasswordWithTags(PasswordId, description, chkIsPrivate.Checked, tagItems.ToArray(),
                    PanelSecurity.LoggedUserId, txtPassword.Text);

                // For a private password, all existing access items are deleted and then one is
                // re-added per entry in the editor's DataSource. Each re-added item wraps a single
                // user and copies that entry's status, dates, comment and hours.
                if (chkIsPrivate.Checked)
                {
                    ES.Services.AccessItems.DeleteAccessItemsByLinkedItemIdAndLinkedItemType(PasswordId,
                        LinkedItemType.Password, PanelSecurity.LoggedUserId);
                    foreach (AccessItem accessUser in peerWithAccess1.DataSource)
                    {
                        var accessUsers = new[] { new AccessItemModel { AccessUserId = accessUser.AccessUserId } };
                        ES.Services.AccessItems.AddAccessItem(accessUser.AccessStatus, accessUsers, LinkedItemType.Password, PasswordId,
                            accessUser.CreatedDate, accessUser.Comment, accessUser.UpdatedBy, accessUser.UpdatedDate,
                            accessUser.SettedAccessAvailable, accessUser.ViewAvaialbleHours);
                    }
                }

                if (!chkIsPrivate.Checked)
                {
                    // Making the password non-private deletes its access list without adding
                    // anything back.
                    ES.Services.AccessItems.DeleteAccessItemsByLinkedItemIdAndLinkedItemType(PasswordId,
                        LinkedItemType.Password, PanelSecurity.LoggedUserId);
                }

                // True is returned only after every service call has succeeded. Any exception is
                // shown and turns into false.
                return true;

            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage(
                    "An error occurred while adding a password. Try again later.", ex);
            }

            return false;
        }

        protected void lbShowPassword_Click(object sender, EventArgs e)
        {
            try
            {
                // The value is fetched fresh by id and shown unmasked. The link is then hidden, so
                // it works once per page state.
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
