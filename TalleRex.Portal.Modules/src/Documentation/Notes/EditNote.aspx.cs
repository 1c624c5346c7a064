/*
 * Edits an existing note. On first load it checks access and fills the editor, the tag selectors
 * and the access-item editor from the stored note. On save it writes the text, privacy flag and
 * tags back, then rebuilds the note's access items. CheckAvailableAccess and CanView run both at
 * load and inside Update, so a user who loses view rights between load and save is stopped before
 * anything is written. IsSelectedUserServerAdmin decides which tag selectors are shown at load and
 * which ones Update reads, so the two branches must stay in step. Both save buttons go through
 * Update and differ only in where they redirect.
 */
using TalleRex.Portal.Code.Framework.Documentation.Notes;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Portal.UserControls;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.Documentation.Access;
using TalleRex.EnterpriseServer.Base.Documentation.Notes;
using TalleRex.EnterpriseServer.Base.Documentation.Notes.Query;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.Portal.Code.Rdp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace TalleRex.Portal.Documentation.Notes
{
    /// <summary>
    /// The protected control fields below are assigned by ASP.NET from the controls in the page
    /// markup that have matching IDs.
    /// </summary>
    public class NotesEditNote : TalleRexDocumentationModule
    {
        protected EnableAsyncTasksSupport asyncTasks;
        /// <summary>
        /// Set to "1" on first load when the note is private; nothing in this class reads it back.
        /// </summary>
        protected HtmlInputHidden isPrivateValue;
        protected PageTitleControl notesPageTitle;
        protected SimpleMessageBox messageBox;
        protected Label lblNoteText;
        protected TalleRex.Portal.SkinControls.CynedexCKEditor txtNoteText;
        protected HtmlGenericControl peerAccessMainBlock;
        protected Label lblNotePeersTag;
        protected TalleRex.Portal.Documentation.Tags.TagSelector peerAccessMain;
        protected HtmlGenericControl usersTagBlock;
        protected Label lblNoteUsersTag;
        protected TalleRex.Portal.Documentation.Tags.TagSelector usersTag;
        protected HtmlGenericControl locationsTagBlock;
        protected Label lblNoteLocationsTag;
        protected TalleRex.Portal.Documentation.Tags.TagSelector locationsTag;
        protected HtmlGenericControl devicesTagBlock;
        protected Label lblNoteDevicesTag;
        protected TalleRex.Portal.Documentation.Tags.TagSelector devicesTag;
        protected Label lblNoteIsPrivate;
        protected TalleRex.Portal.SkinControls.SimpleCheckBox chkIsPrivate;
        protected Label lblPeersWithAccess;
        /// <summary>
        /// Its DataSource holds the rows that Update turns into access items when the note is saved
        /// as private.
        /// </summary>
        protected AccessItemsEditor peerWithAccess1;
        protected ItemButtonPanel buttonPanel;
        protected ValidationSummary valSummary;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs on every request, postbacks included, before the IsPostBack branch; a non-empty
            // string is the error text, and the page stops there.
            string result = CheckAvailableAccess();
            if (!string.IsNullOrEmpty(result))
            {
                messageBox.ShowErrorMessage(result);
                return;
            }

            if (!IsPostBack)
            {
                // Checked only on first load; on postback the same check happens inside Update.
                if (!CanView())
                {
                    messageBox.ShowErrorMessage("You can't view this item.");
                    return;
                }

                try
                {                    
                    // Admins see only the peer selector, and the other three selectors are told
                    // not to load; everyone else gets the reverse. Update reads peers from the
                    // selector that matches this same flag.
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

                    var note = ES.Services.Notes.GetNoteById(NoteId);

                    // For admins the Peer-tagged items count as peers, and for others the
                    // User-tagged items do; locations and devices are filtered the same way for
                    // both. Example: tags Peer 5, User 7 and Location 3 give peers [5] for an
                    // admin, [7] otherwise, and locations [3].
                    IEnumerable<TaggedItem> listPeers = IsSelectedUserServerAdmin ? note.TagItemModels.Where(ti => ti.TagType == TagType.Peer).ToList() : note.TagItemModels.Where(ti => ti.TagType == TagType.User).ToList();
                    var listLocations = note.TagItemModels.Where(ti => ti.TagType == TagType.Location).ToList();
                    var listDevices = note.TagItemModels.Where(ti => ti.TagType == TagType.Device).ToList();

                    // Both peer selectors get the same ids as strings; only the visible one loads.
                    peerAccessMain.SelectedTagItemModels = listPeers.Select(u => u.TagTypeId.ToString()).ToList();
                    usersTag.SelectedTagItemModels = listPeers.Select(u => u.TagTypeId.ToString()).ToList();
                    locationsTag.SelectedTagItemModels = listLocations.Select(u => u.TagTypeId.ToString()).ToList();
                    devicesTag.SelectedTagItemModels = listDevices.Select(u => u.TagTypeId.ToString()).ToList();
                    txtNoteText.Text = note.NoteText;
                    chkIsPrivate.Checked = note.IsPrivate;

                    // A private note loads its stored access items into the editor, while a public
                    // one starts the editor with only the logged user's row.
                    if (chkIsPrivate.Checked)
                    {
                        isPrivateValue.Value = "1";

                        AccessItem[] items = ES.Services.AccessItems.GetAccessItemsByLinkedItemIdAndLinkedItemType(NoteId, LinkedItemType.Note);
                        peerWithAccess1.DataSource = items.ToList();
                    }
                    else
                    {
                        peerWithAccess1.AddLoggedUser();
                    }

                    var user = ES.Services.Users.GetUserById(note.UserId);
                    // If GetUserById returns null, the title ends after "Edit note for " with no
                    // name, because concatenating null adds nothing.
                    notesPageTitle.TitlePage = "Edit note for " + user?.UserName;
                    notesPageTitle.TitleDisplayName = "";
                    notesPageTitle.VisibleActionIcon = ActionIconTypes.Edit;

                    // Bound after either branch above has filled the editor, so it shows the
                    // stored rows or the single logged-user row.
                    peerWithAccess1.DataBind();

                    // Viewing one's own notes scopes the selectors with ItemId 0; otherwise each
                    // selector gets the current org id and IsOrg, and the out value is discarded.
                    if (PanelSecurity.LoggedUserId == PanelSecurity.SelectedUserId)
                    {
                        usersTag.ItemId = 0;
                        locationsTag.ItemId = 0;
                        devicesTag.ItemId = 0;
                    }
                    else
                    {
                        usersTag.ItemId = Utils.GetCurrentOrgId(out _);
                        usersTag.IsOrg = true;
                        locationsTag.ItemId = Utils.GetCurrentOrgId(out _);
                        locationsTag.IsOrg = true;
                        devicesTag.ItemId = Utils.GetCurrentOrgId(out _);
                        devicesTag.IsOrg = true;
                    }
                }
                catch (Exception ex)
                {
                    messageBox.ShowErrorMessage("An error occurred while getting note for edit. Try again later.", ex);
                }
            }
        }

        /// <summary>
        /// Asks CanViewItem for the logged user, the page's TagType and TagTypeId, this note and
        /// the available hours, and returns true only when that call does. A false result or an
        /// exception hides both save buttons and returns false, and an exception also shows its own
        /// message.
        /// </summary>
        private bool CanView()
        {
            try
            {
                var availableHours = DocumentationHelper.GetAvailableHours();
                bool check = ES.Services.AccessItems.CanViewItem(PanelSecurity.LoggedUserId, TagType, TagTypeId, NoteId, availableHours, LinkedItemType.Note, true);
                if (check)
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

        protected void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                // Trimming first rejects whitespace-only text as well as empty text.
                if (String.IsNullOrEmpty(txtNoteText.Text.Trim()))
                {
                    messageBox.ShowErrorMessage("Type note text.");
                    return;
                }
                // The result of Update is not used here. The view re-check afterwards reloads
                // CurrentUrl whenever it fails, whether or not the save went through; otherwise
                // the page stays with any messages Update showed.
                Update();

                if (!CanView())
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
                if (String.IsNullOrEmpty(txtNoteText.Text.Trim()))
                {
                    messageBox.ShowErrorMessage("Type note text.");
                    return;
                }

                // Success leaves for the notes list. On failure, view rights are re-checked:
                // losing them reloads the page, and otherwise the page stays with Update's error
                // message.
                if (Update())
                {
                    RedirectToNotesPage(PanelRequest.UserID);
                }
                else if (!CanView())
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
            RedirectToNotesPage(PanelRequest.UserID);
        }

        /// <summary>
        /// Returns true only after the note and its access items are written. It first repeats the
        /// access check, the view check and validation of "ValGroup". Each of these returns false;
        /// a failed validation returns without setting any message-box text.
        /// </summary>
        private bool Update()
        {
            string accessMessage = CheckAvailableAccess();
            if (!string.IsNullOrEmpty(accessMessage))
            {
                messageBox.ShowErrorMessage(accessMessage);
                return false;
            }

            if (!CanView())
            {
                messageBox.ShowErrorMessage("You can't view this item.");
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
                // Uses the same admin flag as Page_Load to pick the peer selector. Tags are
                // concatenated as peers, then locations, then devices, so 2 peers, 1 location and
                // 0 devices send a 3-element array.
                var peers = IsSelectedUserServerAdmin ? peerAccessMain.GetSelectedTagItemModels : usersTag.GetSelectedTagItemModels;
                var locations = locationsTag.GetSelectedTagItemModels;
                var devices = devicesTag.GetSelectedTagItemModels;
                var tagList = new List<TagItemModel>();
                tagList.AddRange(peers);
                tagList.AddRange(locations);
                tagList.AddRange(devices);

                ES.Services.Notes.UpdateNoteWithTags(NoteId, noteText, chkIsPrivate.Checked, tagList.ToArray(), PanelSecurity.LoggedUserId);

                // Existing access items are deleted first and one item is added per editor row, so
                // the stored set ends up matching the editor and removed rows do not survive. Each
                // call wraps the row's AccessUserId in a single-element model array and copies the
                // row's other fields.
                if (chkIsPrivate.Checked)
                {
                    ES.Services.AccessItems.DeleteAccessItemsByLinkedItemIdAndLinkedItemType(NoteId, LinkedItemType.Note, PanelSecurity.LoggedUserId);

                    foreach (var currItem in peerWithAccess1.DataSource)
                    {
                        AccessItemModel[] model = new AccessItemModel[]
                        {
                            new AccessItemModel()
                            {
                                AccessUserId = currItem.AccessUserId
                            }
                        };

                        ES.Services.AccessItems.AddAccessItem(currItem.AccessStatus,
                                                              model,
                                                              LinkedItemType.Note,
                                                              NoteId,
                                                              currItem.CreatedDate,
                                                              currItem.Comment,
                                                              currItem.UpdatedBy,
                                                              currItem.UpdatedDate,
                                                              currItem.SettedAccessAvailable,
                                                              currItem.ViewAvaialbleHours);
                    }

                }
                // A public note keeps no access items, so switching a note from private to public
                // clears them.
                if (!chkIsPrivate.Checked)
                {
                    ES.Services.AccessItems.DeleteAccessItemsByLinkedItemIdAndLinkedItemType(NoteId, LinkedItemType.Note, PanelSecurity.LoggedUserId);
                }

                return true;
            }
            catch (System.Exception ex)
            {
                // Any exception from the service calls ends here, and Update returns false; calls
                // that finished before the exception are not undone.
                messageBox.ShowErrorMessage("An error occurred while adding a note. Try again later.", ex);
            }

            return false;
        }
    }
}
