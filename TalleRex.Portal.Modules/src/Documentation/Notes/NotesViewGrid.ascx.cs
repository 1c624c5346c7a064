/*
 * Shows the notes grid for one tagged item and handles the actions started from it. On every
 * request Page_Load records the current URL as DocumentationHelper.ReturnUrl, which the edit page
 * later uses to come back. It then points NotesDataTable at the GetNotesPage API and checks
 * access. Delete and request-access actions reach the page either as raw postbacks read from
 * __EVENTTARGET and __EVENTARGUMENT, or as row commands. Both paths end in DeleteNote or
 * RequestAccess, which redirect to the same URL on success so the grid reloads.
 */
using TalleRex.EnterpriseServer.Base.Documentation.Access;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.Documentation.Notes;
using TalleRex.Portal.Code.Documentation;
using TalleRex.Portal.Code.Framework.Documentation.Notes;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls;
using TalleRex.WebPortal.Code.Documentation;
using System;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;

namespace TalleRex.Portal.Documentation.Notes
{
    public class NotesViewGrid : TalleRexDocumentationModule
    {
        protected HiddenField hdnReturnViewUrl;
        protected EnableAsyncTasksSupport asyncTasks;
        protected SimpleMessageBox messageBox;
        protected CynedexDataTable NotesDataTable;
        protected Localize locTitle;
        protected BootstrapDropDownList FilterColumn;
        protected SimpleButton btnAddNote;
        protected DocActions actions;
        #region properties

        public int ViewTagType { get; set; }
        public int ViewTagTypeId { get; set; }
        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                var returnUrl = CurrentUrl;
                DocumentationHelper.ReturnUrl = returnUrl;
                DocumentationHelper.ReturnUrl = returnUrl;

                // The grid loads its rows through this API call, using ViewTagType and
                // ViewTagTypeId plus the ItemID and SpaceID of the current request.
                NotesDataTable.ApiUrl = $"/api/Notes/GetNotesPage?TagType={ViewTagType}&" +
                    $"TagTypeId={ViewTagTypeId}&ViewType=tabView&" +
                    $"ItemID={PanelRequest.ItemID}&SpaceID={PanelRequest.SpaceID}";

                #region add behavior properly
                var availableAccessMessage = CheckAvailableAccess();
                if (!string.IsNullOrEmpty(availableAccessMessage))
                {
                    messageBox.ShowErrorMessage(availableAccessMessage);
                    return;
                }

                hdnReturnViewUrl.Value = HttpUtility.UrlEncode(CurrentUrl);
                // Only the Administrator, Reseller and User roles see the add-note action. Its
                // visibility is set on the first request only.
                var allowedRoles = (PanelSecurity.LoggedUser.Role == UserRole.Administrator ||
                                    PanelSecurity.LoggedUser.Role == UserRole.Reseller ||
                                    PanelSecurity.LoggedUser.Role == UserRole.User);

                if (!IsPostBack)
                {
                    NotesDataTable.Template.Actions.First(x => x.ID == "btnAddNoteAction").Visible = allowedRoles;
                }

                // Handles postbacks raised from script with a target name and a note id as the
                // argument. A missing argument converts to 0, and a non-numeric one throws into
                // the catch below.
                if (!string.IsNullOrEmpty(Request["__EVENTTARGET"]) && Request["__EVENTTARGET"] == "DeleteItem")
                {
                    var deleteItemId = Convert.ToInt32(Request["__EVENTARGUMENT"]);
                    DeleteNote(deleteItemId);
                }
                if (!string.IsNullOrEmpty(Request["__EVENTTARGET"]) && Request["__EVENTTARGET"] == "RequestAccess")
                {
                    var noteId = Convert.ToInt32(Request["__EVENTARGUMENT"]);
                    RequestAccess(noteId);
                }

                #endregion

            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage($"Error: {ex.Message} {ex}");
            }
        }

        protected void NotesDataTable_OnRowCommand(object s, CommandEventArgs e)
        {
            // Row command path for the same two actions, with the note id in CommandArgument.
            if (e.CommandName == "DeleteItem")
            {
                var deleteItemId = Convert.ToInt32(e.CommandArgument);
                DeleteNote(deleteItemId);
            }
            if (e.CommandName == "RequestAccess")
            {
                var noteId = Convert.ToInt32(e.CommandArgument);
                RequestAccess(noteId);
            }

        }

        protected void btnAddNote_OnClick(object sender, EventArgs e)
        {
            Response.Redirect(DocumentationHelper.GetViewNewNotesControlUrl(TagType, TagTypeId, ItemId, PanelRequest.SpaceID), true);

        }

        private void DeleteNote(int noteId)
        {
            try
            {
                // Redirecting right after the delete reloads the list without the removed note. On
                // failure the message is shown and the grid's ApiUrl is rebuilt from TagType and
                // TagTypeId.
                ES.Services.Notes.DeleteNote(noteId);
                Response.Redirect(CurrentUrl);
                

            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("An error occurred while deleting a note. Try again later.", ex);

                NotesDataTable.ApiUrl = $"/api/Notes/GetNotesPage?TagType={(int) TagType}&TagTypeId={TagTypeId}&ViewType=tabView&ItemID={PanelRequest.ItemID}";
            }
        }

        private void RequestAccess(int noteId)
        {
            try
            {

                // Builds the confirmation page URL for this note and the logged user, and makes it
                // absolute against the current request's URL. The access request is then recorded
                // with status Approved, the logged user as requester and updater, the selected
                // user as the other party, and the current UTC time.
                string confirUrl =
                    AccessItemsHelper.GetConfirmationPageUrl(noteId, PanelSecurity.LoggedUserId,
                        LinkedItemType.Notes, TagType, TagTypeId, PanelSecurity.SelectedUserId);

                var uri = HttpContext.Current.Request.Url;
                var url = AccessItemsHelper.CreateFullUrl(uri, confirUrl);
                ES.Services.AccessItems.RequestAccess(noteId, LinkedItemType.Notes, PanelSecurity.LoggedUserId,
                    PanelSecurity.SelectedUserId, PanelSecurity.LoggedUserId, AccessStatus.Approved,
                    url, DateTime.UtcNow);
                Response.Redirect(CurrentUrl);
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("An error occurred while deleting a note. Try again later.", ex);

                NotesDataTable.ApiUrl = $"/api/Notes/GetNotesPage?TagType={(int)TagType}&TagTypeId={TagTypeId}&ViewType=tabView&ItemID={PanelRequest.ItemID}";
            }
        }


    }
}
