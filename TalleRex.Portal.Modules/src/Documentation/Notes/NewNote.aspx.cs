/*
 * Creates a note. On first load it checks access, picks the tag selectors by
 * IsSelectedUserServerAdmin and starts the access editor with the logged user. On save it builds
 * the tag list, adds the note and, if the note is private, adds one access item per editor row.
 * Save returns the new note id, or 0 on any failure, and both save handlers treat only a positive
 * id as success. The Save button then opens the new note's edit page, while Save and exit returns
 * to the notes list. No CanView check is made.
 */
using TalleRex.Portal.Code.Framework.Documentation.Notes;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Portal.UserControls;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.Documentation.Access;
using TalleRex.EnterpriseServer.Base.Documentation.Notes;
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
    public class NotesNew : TalleRexDocumentationModule
    {
        protected EnableAsyncTasksSupport asyncTasks;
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
        protected AccessItemsEditor peerWithAccess1;
        protected ItemButtonPanel buttonPanel;
        protected ValidationSummary valSummary;

        /// <summary>
        /// The access check sits inside the try block; any exception shows both ex.Message and
        /// ex.ToString(), which includes the stack trace.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                string result = CheckAvailableAccess();
                if (!string.IsNullOrEmpty(result))
                {
                    messageBox.ShowErrorMessage(result);
                    return;
                }

                if (!IsPostBack)
                {
                    // Same selector split as on the edit page; Save reads peers from the selector
                    // that matches this flag.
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

                    // PanelRequest.UserID is also the owner that Save passes to AddNote; a null
                    // user leaves the name off the title.
                    var user = ES.Services.Users.GetUserById(PanelRequest.UserID);
                    notesPageTitle.TitlePage = "Create note for " + user?.UserName;
                    notesPageTitle.TitleDisplayName = "";
                    notesPageTitle.VisibleActionIcon = ActionIconTypes.Add;

                    // A new note's access list starts with the logged user's row, and that list
                    // becomes the access items if the note is saved as private.
                    peerWithAccess1.AddLoggedUser();

                    peerWithAccess1.DataBind();

                    // Scopes the tag selectors: ItemId 0 for one's own notes, otherwise the
                    // current org id with IsOrg.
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
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage($"Error: {ex.Message} {ex}");
            }
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            // Trimming first rejects whitespace-only text.
            if (String.IsNullOrEmpty(txtNoteText.Text.Trim()))
            {
                messageBox.ShowErrorMessage("Type note text.");
                return;
            }
            int id = Save();
            // An id of 0 means Save already showed an error or stopped on validation, so the page
            // stays; a positive id opens the new note's edit page for the selected user.
            if (id > 0)
            {
                Response.Redirect(DocumentationHelper.GetEditItemPageUrl(Code.Helpers.DocumentationHelper.Page.DocumentationNotes, id, PanelSecurity.SelectedUserId), true);
            }
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            RedirectToNotesPage(PanelRequest.UserID);
        }

        /// <summary>
        /// Returns the new note's id, or 0 if the access check fails, validation of "ValGroup"
        /// fails or any service call throws.
        /// </summary>
        private int Save()
        {
            string accessResult = CheckAvailableAccess();
            if (!string.IsNullOrEmpty(accessResult))
            {
                messageBox.ShowErrorMessage(accessResult);
                return 0;
            }

            Page.Validate("ValGroup");
            if (!Page.IsValid)
            {
                return 0;
            }

            try
            {
                var noteText = txtNoteText.Text.Trim();
                // Tags are concatenated as peers, locations, devices; the peer selector follows
                // the same admin flag as Page_Load.
                var peers = IsSelectedUserServerAdmin ? peerAccessMain.GetSelectedTagItemModels : usersTag.GetSelectedTagItemModels;
                var locations = locationsTag.GetSelectedTagItemModels;
                var devices = devicesTag.GetSelectedTagItemModels;
                var tagList = new List<TagItemModel>();
                tagList.AddRange(peers);
                tagList.AddRange(locations);
                tagList.AddRange(devices);

                // The current UTC time is passed in two date arguments and the logged user id in
                // two user arguments, with PanelRequest.UserID as the note's user.
                var id = ES.Services.Notes.AddNote(noteText, chkIsPrivate.Checked, PanelRequest.UserID, tagList.ToArray(), LinkedItemType.Note, DateTime.UtcNow, DateTime.UtcNow, PanelSecurity.LoggedUserId, PanelSecurity.LoggedUserId);

                if (chkIsPrivate.Checked)
                {
                    // With a null DataSource, the comparison null > 0 is false, so a null or empty
                    // list adds no access items even for a private note.
                    if (peerWithAccess1.DataSource?.Count > 0)
                    {
                        foreach (var currItem in peerWithAccess1.DataSource)
                        {
                            // One AddAccessItem call per row, each with a single-element model
                            // array holding that row's AccessUserId and linked to the new id.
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
                                                                  id,
                                                                  currItem.CreatedDate,
                                                                  currItem.Comment,
                                                                  currItem.UpdatedBy,
                                                                  currItem.UpdatedDate,
                                                                  currItem.SettedAccessAvailable,
                                                                  currItem.ViewAvaialbleHours);
                        }
                    }
                }

                return id;
            }
            catch (System.Exception ex)
            {
                // An exception raised after AddNote has returned still makes Save return 0, so
                // neither button redirects even though the note exists.
                messageBox.ShowErrorMessage("An error occurred while adding a note. Try again later.", ex);
            }

            return 0;
        }

        /// <summary>
        /// Same checks as btnSave_Click; success returns to the notes list instead of the edit
        /// page.
        /// </summary>
        protected void buttonPanel_SaveExitClick(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(txtNoteText.Text.Trim()))
            {
                messageBox.ShowErrorMessage("Type note text.");
                return;
            }

            if (Save() > 0)
            {
                RedirectToNotesPage(PanelRequest.UserID);
            }
        }
    }
}
