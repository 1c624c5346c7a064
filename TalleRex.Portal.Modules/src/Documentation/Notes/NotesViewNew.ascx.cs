/*
 * Form for creating a note tagged with peers, locations and devices, optionally private with
 * chosen peers granted access. Page_Load picks which tag selectors appear according to whether the
 * selected user is a server admin. It then preselects the selector that matches the page's TagType
 * and scopes all selectors to the item or the current organization. The save buttons check the
 * trimmed text, then Save rechecks access, validates, gathers the tags and calls AddNote, followed
 * by AddAccessItem for private notes. The save buttons redirect only after a successful save, to
 * the same page or back to ReturnUrl, while Cancel goes back directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TalleRex.EnterpriseServer.Base.Documentation.Access;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.Portal.Code.Framework.Documentation.Notes;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Portal.UserControls;

namespace TalleRex.Portal.Documentation.Notes
{
    public partial class NotesViewNew : TalleRexDocumentationModule
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (!IsPostBack)
                {
                    // A server-admin selected user gets a single peer selector, and the user,
                    // location and device selectors are hidden with PrevenLoad set. Anyone else
                    // gets the reverse. This runs before the access check, so the layout is set
                    // even when access is denied.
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



                    var msgError = CheckAvailableAccess();
                    if (!string.IsNullOrEmpty(msgError))
                    {
                        messageBox.ShowErrorMessage(msgError);
                        return;
                    }

                    // Only the selector matching the page's TagType starts with TagTypeId
                    // selected. For example, TagType Device with TagTypeId 7 preselects "7" in
                    // devicesTag.
                    if (TagType == TagType.Location)
                    {
                        locationsTag.SelectedTagItemModels = new List<string> { TagTypeId.ToString() };
                    }

                    if (TagType == TagType.Device)
                    {
                        devicesTag.SelectedTagItemModels = new List<string> { TagTypeId.ToString() };
                    }

                    if (TagType == TagType.User)
                    {
                        usersTag.SelectedTagItemModels = new List<string> { TagTypeId.ToString() };
                    }
                    // The access-peer selector loads in admin mode only when the logged user, not
                    // the selected user, is an Administrator.
                    peerWithAccess.IsLoadForAdmin = PanelSecurity.LoggedUser.Role == UserRole.Administrator;


                    // A non-zero ItemId scopes every selector to that item with IsOrg set.
                    // Otherwise the selectors use the id returned by Utils.GetCurrentOrgId, and
                    // IsOrg is left untouched.
                    if (ItemId != 0)
                    {
                        locationsTag.IsOrg = true;
                        locationsTag.ItemId = ItemId;
                        devicesTag.IsOrg = true;
                        devicesTag.ItemId = ItemId;
                        usersTag.IsOrg = true;
                        usersTag.ItemId = ItemId;
                    }
                    else
                    {
                        int orgId;
                        var id = Utils.GetCurrentOrgId(out orgId);
                        locationsTag.ItemId = id;
                        devicesTag.ItemId = id;
                        usersTag.ItemId = id;
                    }

                    CreateNotesTitel(TagType);
                }

            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage(string.Format("Error: {0} {1}", ex.Message, ex));
            }

        }

        private void CreateNotesTitel(TagType tType)
        {
            notesPageTitle.TitlePage = GetNotesTitlePage(tType);
            notesPageTitle.VisibleActionIcon = ActionIconTypes.Add;
            notesPageTitle.TitleDisplayName = GetNotesTitleDisplayName(tType);
        }


        protected void btnSave_Click(object sender, EventArgs e)
        {
            // Whitespace-only text counts as empty and is rejected before Save runs.
            if (string.IsNullOrEmpty(txtNoteText.Text.Trim()))
            {
                messageBox.ShowErrorMessage("Type note text.");
                return;
            }

            if (Save())
            {
                // Redirecting to the same page shows a fresh form for another note, and
                // endResponse true stops the rest of the request.
                Response.Redirect(GetCurrentUrl(), true);
            }
        }

        protected void btnSaveExit_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(txtNoteText.Text.Trim()))
            {
                messageBox.ShowErrorMessage("Type note text.");
                return;
            }

            if (Save())
            {
                // Same as btnSave_Click except that the redirect goes back to
                // DocumentationHelper.ReturnUrl.
                Response.Redirect(GetBackUrl(), true);
            }
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            Response.Redirect(GetBackUrl(), true);
        }

        private bool Save()
        {
            // Access is checked again here because Page_Load checks it only on the first request,
            // never on the postback that saves.
            string accessMessage = CheckAvailableAccess();
            if (!string.IsNullOrEmpty(accessMessage))
            {
                messageBox.ShowErrorMessage(accessMessage);
                return false;
            }

            // Only the validators in group ValGroup run. On failure Save returns false without a
            // message-box error and leaves the validators' own output.
            Page.Validate("ValGroup");
            if (!Page.IsValid)
            {
                return false;
            }

            try
            {
                var noteText = txtNoteText.Text.Trim();

                // The peer tags come from whichever selector Page_Load made visible. Location and
                // device tags are always read, even when their selectors were hidden for a server
                // admin.
                var peersTag = IsSelectedUserServerAdmin
                                   ? peerAccessMain.GetSelectedTagItemModels
                                   : usersTag.GetSelectedTagItemModels;

                var locationTag = locationsTag.GetSelectedTagItemModels;

                var deviceTag = devicesTag.GetSelectedTagItemModels;

                var allTags = new List<TagItemModel>();
                allTags.AddRange(peersTag);
                allTags.AddRange(locationTag);
                allTags.AddRange(deviceTag);

                // Created and modified times are both UtcNow, and the logged user is passed for
                // both user arguments. The returned id links the access items below to this note.
                var id = ES.Services.Notes.AddNote(noteText, chkIsPrivate.Checked,
                    PanelSecurity.SelectedUser.Id,
                    allTags.ToArray(),
                    LinkedItemType.Note,
                    DateTime.UtcNow, DateTime.UtcNow, PanelSecurity.LoggedUserId, PanelSecurity.LoggedUserId);


                // Access items are added only for private notes with at least one peer chosen.
                // Each peer becomes an AccessItemModel granted at once as Accessed, with the hour
                // option from GetAvailableHours.
                if (chkIsPrivate.Checked && peerWithAccess.GetSelectedTagItemModels.Count > 0)
                {
                    var accessList = peerWithAccess.GetSelectedTagItemModels.Select(s => new AccessItemModel()
                    {
                        AccessUserId = s.Id,
                        AccessUserName = s.Text
                    }).ToArray();
                    var selectedAvailableHoursId = DocumentationHelper.GetAvailableHours();
                    ES.Services.AccessItems.AddAccessItem(AccessStatus.Accessed, accessList,
                                                                           LinkedItemType.Note, id,
                                                                           DateTime.UtcNow, string.Empty,
                                                                           PanelSecurity.LoggedUserId,
                                                                           DateTime.UtcNow, DateTime.UtcNow, selectedAvailableHoursId);
                }
                return true;

            }
            catch (Exception ex)
            {
                // Any exception from gathering tags or from either service call is shown here, and
                // returning false keeps the caller from redirecting.
                messageBox.ShowErrorMessage("An error occurred while adding a note. Try again later.", ex);
            }
            return false;
        }

        private string GetBackUrl()
        {
            // ToAbsolute expands an app-relative path such as "~/x" against the application root,
            // so ReturnUrl must be rooted or app-relative.
            return VirtualPathUtility.ToAbsolute(DocumentationHelper.ReturnUrl);
        }

        private string GetCurrentUrl()
        {
            return VirtualPathUtility.ToAbsolute(CurrentUrl);
        }
    }
}
