/*
 * Edits one existing note, identified by NoteId, together with its tags and its private access
 * list. On the first request, Page_Load checks view rights and the access message, then loads the
 * note and fills the text editor, the private checkbox and the tag selectors. It also fills the
 * access editor. The save buttons first reject empty text, then call Update, which writes the text
 * and tags and rebuilds the stored access items from the editor. After a successful save the page
 * redirects either to itself or to DocumentationHelper.ReturnUrl. Cancel goes straight back to
 * DocumentationHelper.ReturnUrl.
 */
using TalleRex.EnterpriseServer.Base.Documentation.Access;
using TalleRex.EnterpriseServer.Base.Documentation.Notes;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.Portal.Code.Documentation;
using TalleRex.Portal.Code.Framework.Documentation.Notes;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Portal.Documentation.Tags;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace TalleRex.Portal.Documentation.Notes
{
    public class NotesViewEditNote : TalleRexDocumentationModule
    {
        protected EnableAsyncTasksSupport asyncTasks;

        protected HtmlInputHidden isPrivateValue;
        protected PageTitleControl notesPageTitle;
        protected SimpleMessageBox messageBox;
        protected Label lblNoteText;
        protected CynedexCKEditor txtNoteText;
        protected HtmlGenericControl peerAccessMainBlock;
        protected Label lblNotePeersTag;
        protected Label lblNoteUsersTag;
        protected TagSelector peerAccessMain;

        protected TagSelector usersTag;

        protected HtmlGenericControl usersTagBlock;
        protected HtmlGenericControl locationsTagBlock;
        protected HtmlGenericControl devicesTagBlock;
        protected Label lblNoteLocationsTag;
        protected Label lblNoteDevicesTag;
        protected TagSelector locationsTag;
        protected TagSelector devicesTag;
        protected Label lblNoteIsPrivate;
        protected SimpleCheckBox chkIsPrivate;
        protected Label lblPeersWithAccess;
        protected AccessItemsEditor peerWithAccess1;
        protected ItemButtonPanel buttonPanel;
        protected ValidationSummary valSummary;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Everything is loaded only on the first request; on postbacks the controls keep the
            // user's edits for the save handlers to read.
            if (!IsPostBack)
            {
                if (!CanView())
                {
                    messageBox.ShowErrorMessage("You can't view this item.");
                    return;
                }
                try
                {
                    // Server admins edit the note's tags through peerAccessMain alone. Other users
                    // get the users, locations and devices selectors. Each hidden selector also
                    // gets PrevenLoad set, and Update reads the same branch to pick which
                    // selector's tags it saves.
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
                    #region add behavior properly
                    // A non-empty message from CheckAvailableAccess stops loading before the note
                    // is fetched.
                    var availableAccessMessage = CheckAvailableAccess();
                    if (!string.IsNullOrEmpty(availableAccessMessage))
                    {
                        messageBox.ShowErrorMessage(availableAccessMessage);
                        return;
                    }

                    Note note = ES.Services.Notes.GetNoteById(NoteId);

                    // Which tag type fills the people selector depends on the same admin check:
                    // User tags for admins, Peer tags otherwise. The list is given to both
                    // usersTag and peerAccessMain, but only the visible one is used on save.
                    // Selectors take the tag ids as strings, for example TagTypeId 42 becomes
                    // "42".
                    var usersModels = IsSelectedUserServerAdmin ? note.TagItemModels.Where(ti => ti.TagType == TagType.User).ToList() : note.TagItemModels.Where(ti => ti.TagType == TagType.Peer).ToList();
                    var locationModels = note.TagItemModels.Where(ti => ti.TagType == TagType.Location).ToList();
                    var deviceModels = note.TagItemModels.Where(ti => ti.TagType == TagType.Device).ToList();
                    usersTag.SelectedTagItemModels = usersModels.Select(u => u.TagTypeId.ToString()).ToList();
                    peerAccessMain.SelectedTagItemModels = usersModels.Select(u => u.TagTypeId.ToString()).ToList();
                    locationsTag.SelectedTagItemModels = locationModels.Select(u => u.TagTypeId.ToString()).ToList();
                    devicesTag.SelectedTagItemModels = deviceModels.Select(u => u.TagTypeId.ToString()).ToList();

                    txtNoteText.Text = note.NoteText;
                    chkIsPrivate.Checked = note.IsPrivate;
                    // For a private note, the hidden isPrivateValue field is set to "1" and the
                    // access editor is filled with the stored access items of this note. A public
                    // note starts the editor with only the logged user.
                    if (chkIsPrivate.Checked)
                    {
                        isPrivateValue.Value = "1";
                        var accessItems = ES.Services.AccessItems.GetAccessItemsByLinkedItemIdAndLinkedItemType(NoteId,
                            (int)LinkedItemType.Notes).ToList();
                        peerWithAccess1.DataSource = accessItems;
                    }
                    else
                    {

                        //default add current user
                        peerWithAccess1.AddLoggedUser();
                    }
                    peerWithAccess1.DataBind();

                    // A nonzero ItemId switches all three selectors to IsOrg mode for that item;
                    // with ItemId 0 they keep their defaults.
                    if (ItemId != 0)
                    {
                        locationsTag.IsOrg = true;
                        locationsTag.ItemId = ItemId;
                        devicesTag.IsOrg = true;
                        devicesTag.ItemId = ItemId;
                        usersTag.IsOrg = true;
                        usersTag.ItemId = ItemId;

                    }

                    CreateNotesTitel(TagType);
                    #endregion

                }
                catch (Exception ex)
                {
                    messageBox.ShowErrorMessage("An error occurred while getting note for edit. Try again later.", ex);
                }
            }
        }

        /// <summary>
        /// Returns true only when the access service grants the logged user view rights on this
        /// note within the hours from DocumentationHelper.GetAvailableHours. An exception is shown
        /// in messageBox and counts as no access. In either denied case both save buttons are
        /// hidden before false is returned.
        /// </summary>
        private bool CanView()
        {
            try
            {
                var availableHours = DocumentationHelper.GetAvailableHours();
                if (ES.Services.AccessItems.CanViewItem(PanelSecurity.LoggedUserId, TagType, TagTypeId, NoteId, availableHours,
                    LinkedItemType.Notes, true))
                {
                    return true;
                }

            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("An error while open page.", ex);

            }
            buttonPanel.ButtonSaveExitVisible = buttonPanel.ButtonSaveVisible = false;
            return false;
        }

        private void CreateNotesTitel(TagType tType)
        {
            notesPageTitle.TitlePage = GetNotesTitlePage(tType);
            notesPageTitle.VisibleActionIcon = ActionIconTypes.Edit;
            notesPageTitle.TitleDisplayName = GetNotesTitleDisplayName(tType);
        }
        protected void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                // Text made only of whitespace counts as empty, so no save is attempted.
                if (string.IsNullOrEmpty(txtNoteText.Text.Trim()))
                {
                    messageBox.ShowErrorMessage("Type note text.");
                    return;
                }

                // Update returns false on an access message, failed validation or a service error,
                // each already reported. In that case the user is redirected only when view rights
                // have been lost; otherwise the page stays with the error shown.
                if (Update())
                {
                    Response.Redirect(GetCurrentUrl(), true);

                }else if (!CanView())
                {
                    Response.Redirect(VirtualPathUtility.ToAbsolute(CurrentUrl), true);
                }
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("An error occurred while save a note. Try again later.", ex);
            }
        }

        protected void btnSaveExit_Click(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(txtNoteText.Text.Trim()))
                {
                    messageBox.ShowErrorMessage("Type note text.");
                    return;
                }

                // Same flow as btnSave_Click, except that a successful save returns to
                // DocumentationHelper.ReturnUrl instead of reloading this page.
                if (Update())
                {
                    Response.Redirect(GetBackUrl(), true);
                }else if (!CanView())
                {
                    Response.Redirect(VirtualPathUtility.ToAbsolute(CurrentUrl), true);
                    
                }
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("An error occurred while save a note. Try again later.", ex);
            }
        }
        protected void btnCancel_Click(object sender, EventArgs e)
        {
            Response.Redirect(GetBackUrl(), true);
        }

        /// <summary>
        /// Checks run in order: access message, then the "ValGroup" validators, and only then the
        /// service calls. A failure in any of them leaves the note unchanged.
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
                var noteText = txtNoteText.Text.Trim();
                // Tags from the people selector, the locations selector and the devices selector
                // are merged into one array, so the update replaces the note's tags with exactly
                // what is selected. For a server admin, the locations and devices selectors were
                // hidden with PrevenLoad on load.
                var peersTagModels = IsSelectedUserServerAdmin ? peerAccessMain.GetSelectedTagItemModels : usersTag.GetSelectedTagItemModels;
                var locationTagModels = locationsTag.GetSelectedTagItemModels;
                var devicesTagModels = devicesTag.GetSelectedTagItemModels;
                var tagModels = new List<TagItemModel>();
                tagModels.AddRange(peersTagModels);
                tagModels.AddRange(locationTagModels);
                tagModels.AddRange(devicesTagModels);
                ES.Services.Notes.UpdateNoteWithTags(NoteId, noteText, chkIsPrivate.Checked, tagModels.ToArray(), PanelSecurity.LoggedUserId);
                // Access items run after the note update. In both branches the existing items for
                // this note are deleted first. When the note is private, each entry of the access
                // editor is then re-added as a single-user AccessItemModel, carrying over its
                // status, dates, comment and available hours. A public note therefore ends with no
                // access items, and a private one ends with exactly the editor's list.
                if (chkIsPrivate.Checked)
                {
                    ES.Services.AccessItems.DeleteAccessItemsByLinkedItemIdAndLinkedItemType(NoteId, LinkedItemType.Notes, PanelSecurity.LoggedUserId);
                    foreach (AccessItem accessItem in peerWithAccess1.DataSource)
                    {
                        AccessItemModel[] accessItemModels = new AccessItemModel[1]
                        {
                            new AccessItemModel(){AccessUserId = accessItem.AccessUserId}
                        };
                        ES.Services.AccessItems.AddAccessItem(accessItem.AccessStatus, accessItemModels, LinkedItemType.Notes, NoteId, accessItem.CreatedDate, accessItem.Comment, accessItem.UpdatedBy, accessItem.UpdatedDate, accessItem.SettedAccessAvailable, accessItem.ViewAvaialbleHours); 
                    }
                }
                if (!chkIsPrivate.Checked)
                {
                    ES.Services.AccessItems.DeleteAccessItemsByLinkedItemIdAndLinkedItemType(NoteId, LinkedItemType.Notes, PanelSecurity.LoggedUserId);
                }
                return true;
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("An error occurred while adding a note. Try again later.", ex);
            }
            return false;
        }
        private string GetBackUrl()
        {
            // DocumentationHelper.ReturnUrl is the value NotesViewGrid stores on every load of the
            // notes list, made absolute here.
            return System.Web.VirtualPathUtility.ToAbsolute(DocumentationHelper.ReturnUrl);
        }
        private string GetCurrentUrl()
        {
            return System.Web.VirtualPathUtility.ToAbsolute(CurrentUrl);
        }
    }
}
