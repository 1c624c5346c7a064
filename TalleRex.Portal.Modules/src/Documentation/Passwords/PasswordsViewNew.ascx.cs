/*
 * Creates a new password entry: a description, the secret, tag selections and an optional private
 * peer list. On the first load, the tag selectors are configured for either server-admin or
 * regular users, a selector is preselected from the page's TagType and TagTypeId, and the
 * selectors are scoped to an item or organization. Both save buttons check that the description is
 * not blank, then call Save. Save checks access and validation again, merges the tags, adds the
 * password, and for private entries grants approved access to the chosen peers. Cancel and
 * Save-and-exit return to DocumentationHelper.ReturnUrl.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TalleRex.Portal.Code.Framework.Documentation.Notes;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Portal.Documentation.Tags;
using TalleRex.Portal.UserControls;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.Documentation.Access;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;

namespace TalleRex.Portal.Documentation.Passwords
{
    public partial class PasswordsViewNew : TalleRexDocumentationModule
    {
        /// <summary>
        /// All setup is guarded by !IsPostBack, so on postbacks the selectors keep the state
        /// restored from the previous request.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (!IsPostBack)
                {
                    // The admin and non-admin branches are mirror images: each shows one group of
                    // selectors and sets PrevenLoad on the hidden ones. Save relies on the same
                    // IsSelectedUserServerAdmin split to choose between peerAccessMain and
                    // usersTag.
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

                    // A failed check stops setup after visibility is set but before preselection,
                    // scoping and the title.
                    string accessAccessError = CheckAvailableAccess();
                    if (!string.IsNullOrEmpty(accessAccessError))
                    {
                        messageBox.ShowErrorMessage(accessAccessError);

                        return;
                    }

                    // At most one of these four applies. For example, TagType.Device with
                    // TagTypeId 12 preselects "12" in devicesTag only.
                    if (TagType == TagType.Location)
                        locationsTag.SelectedTagItemModels = new List<string> { TagTypeId.ToString() };

                    if (TagType == TagType.Device)
                        devicesTag.SelectedTagItemModels = new List<string> { TagTypeId.ToString() };

                    if (TagType == TagType.Note)
                        notesTag.SelectedTagItemModels = new List<string> { TagTypeId.ToString() };

                    if (TagType == TagType.User)
                        usersTag.SelectedTagItemModels = new List<string> { TagTypeId.ToString() };

                    // The peer picker's mode follows the logged-in user's role, not the selected
                    // user's admin flag used above.
                    peerWithAccess.IsLoadForAdmin = (PanelSecurity.LoggedUser.Role == UserRole.Administrator);
                    // A nonzero ItemId scopes all four selectors to that item with IsOrg set.
                    // Otherwise they get the current organization ID, and IsOrg is left as it is.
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
                    else
                    {
                        int outOrgId;
                        int orgId = Utils.GetCurrentOrgId(out outOrgId);

                        locationsTag.ItemId = orgId;
                        devicesTag.ItemId = orgId;
                        notesTag.ItemId = orgId;
                        usersTag.ItemId = orgId;
                    }
                    CreatePasswordsTitel(TagType);
                }
            }
            catch (Exception ex)
            {
                // Write error
                messageBox.ShowErrorMessage(string.Format("Error: {0} {1}", ex.Message, ex));
            }
        }

        /// <summary>
        /// Fills the page header from the same title helpers the notes pages use, with the Add
        /// action icon.
        /// </summary>
        private void CreatePasswordsTitel(TagType tType)
        {
            // Update title
            passwordsPageTitle.TitlePage = GetNotesTitlePage(tType);
            passwordsPageTitle.VisibleActionIcon = ActionIconTypes.Add;
            passwordsPageTitle.TitleDisplayName = GetNotesTitleDisplayName(tType);
        }

        /// <summary>
        /// Saves and then reloads the current page. The redirect's true argument ends the response,
        /// so nothing after it runs.
        /// </summary>
        protected void btnSave_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(txtDescription.Text.Trim()))
            {
                messageBox.ShowErrorMessage("Type description text.");

                return;
            }

            if (Save())
            {
                Response.Redirect(GetCurrentUrl(), true);
            }
        }

        /// <summary>
        /// Identical to btnSave_Click except that a successful save returns to the stored back URL.
        /// </summary>
        protected void btnSaveExit_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(txtDescription.Text.Trim()))
            {
                messageBox.ShowErrorMessage("Type description text.");

                return;
            }

            if (Save())
            {
                Response.Redirect(GetBackUrl(), true);
            }
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            Response.Redirect(GetBackUrl(), true);
        }

        /// <summary>
        /// Returns true only when the password was added and any peer access was granted. Every
        /// failure path shows its message in messageBox and returns false.
        /// </summary>
        private bool Save()
        {
            // Repeated here because Page_Load checks access only on the first load, not on the
            // save postback.
            string accessMessage = CheckAvailableAccess();
            if (!string.IsNullOrEmpty(accessMessage))
            {
                messageBox.ShowErrorMessage(accessMessage);
                return false;
            }

            // Runs only the validators in "ValGroup". The blank-description check in the click
            // handlers runs before this.
            Page.Validate("ValGroup");
            if (!Page.IsValid)
            {
                return false;
            }

            try
            {
                string description = txtDescription.Text.Trim();
                // Takes the selector that Page_Load made visible: peerAccessMain for server
                // admins, usersTag otherwise.
                var peerAccessMain = IsSelectedUserServerAdmin ? this.peerAccessMain.GetSelectedTagItemModels : usersTag.GetSelectedTagItemModels;
                var locations = locationsTag.GetSelectedTagItemModels;
                var devices = devicesTag.GetSelectedTagItemModels;
                var notes = notesTag.GetSelectedTagItemModels;
                // Merge all tags
                var allTags = new List<TagItemModel>();
                // All selected tags go into one array in a fixed order: people, locations,
                // devices, notes.
                allTags.AddRange(peerAccessMain);
                allTags.AddRange(locations);
                allTags.AddRange(devices);
                allTags.AddRange(notes);
                // Add password to DB
                int noteId = ES.Services.Passwords.AddPassword(
                    description,
                    chkIsPrivate.Checked,
                    PanelSecurity.SelectedUser.Id,
                    allTags.ToArray(),
                    LinkedItemType.Password,
                    DateTime.UtcNow,
                    DateTime.UtcNow,
                    PanelSecurity.LoggedUserId,
                    PanelSecurity.LoggedUserId,
                    txtPassword.Text);

                // Peers are granted access only for private entries. If peers are selected but the
                // entry is not private, they are ignored.
                if (chkIsPrivate.Checked &&
                    peerWithAccess.GetSelectedTagItemModels.Count > 0)
                {
                    AccessItemModel[] accessItems =
                        peerWithAccess.GetSelectedTagItemModels.Select(
                            s => new AccessItemModel()
                            {
                                AccessUserId = s.Id,
                                AccessUserName = s.Text
                            }).ToArray();
                    // Each selected peer becomes an Approved access item with its tag's Id and
                    // Text, linked to the new password's ID.
                    var availableHours = TalleRex.Portal.Code.Helpers.DocumentationHelper.GetAvailableHours();

                    ES.Services.AccessItems.AddAccessItem(AccessStatus.Approved,
                        accessItems, LinkedItemType.Password, noteId,
                        DateTime.UtcNow, string.Empty, PanelSecurity.LoggedUserId, DateTime.UtcNow, DateTime.UtcNow, availableHours);
                }

                return true;
            }
            catch (Exception ex)
            {
                // Write error
                messageBox.ShowErrorMessage(
                    "An error occurred while adding a password. Try again later.", ex);
            }

            // Reached only through the catch. If AddAccessItem throws, the AddPassword call has
            // already completed, and the user stays on the form.
            return false;
        }

        /// <summary>
        /// ReturnUrl is set by list pages such as Notes. VirtualPathUtility.ToAbsolute turns an
        /// app-relative "~/" path into a rooted one.
        /// </summary>
        private string GetBackUrl()
        {
            return VirtualPathUtility.ToAbsolute(DocumentationHelper.ReturnUrl);
        }

        private string GetCurrentUrl()
        {
            return VirtualPathUtility.ToAbsolute(CurrentUrl);
        }

        /// <summary>
        /// Reveals the stored value in the password control and hides the link, so it can only be
        /// used once per page state.
        /// </summary>
        protected void lbShowPassword_Click(object sender, EventArgs e)
        {
            try
            {
                txtPassword.ShowValue = true;
                lbShowPassword.Visible = false;
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("REQUEST_COMPLETE", ex);
            }
        }
    }
}
