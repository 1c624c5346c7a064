/*
 * Builds the notes list for the selected user and handles deleting notes and requesting access to
 * them. Page_Load runs on every request. It first configures the data table's data URL and its
 * filter actions, then checks access. Only if access is granted does it handle the "DeleteItem"
 * and "RequestAccess" postbacks. Those postbacks reach DeleteNote and RequestAccess either as raw
 * __EVENTTARGET form fields or as the grid's row commands. Service errors in both actions are
 * shown in messageBox and are not rethrown.
 */
using System;
using System.Linq;
using System.Web;
using TalleRex.Portal.Code.Framework.Documentation.Notes;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Portal.Documentation.Notes;
using TalleRex.Portal.UserControls;
using TalleRex.WebPortal.Code.Documentation;
using TalleRex.EnterpriseServer.Base.Documentation.Access;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;

namespace TalleRex.Portal.Documentation.Notes
{
    public partial class Notes : TalleRexDocumentationModule
    {
        #region PageBase events

        /// <summary>
        /// There is no IsPostBack check, so the table setup is repeated on every request, before
        /// any delete or access action runs.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            string currentUrl = CurrentUrl;
            // Other documentation pages read this shared ReturnUrl to come back here, as
            // PasswordsViewNew does in GetBackUrl.
            DocumentationHelper.ReturnUrl = currentUrl; // Set back url for actions 'View' - 'Edit' - 'Add' and others

            // TagType and TagTypeId of -1 with ViewType=mainView request the unfiltered main list,
            // scoped to the selected user and their admin flag.
            NotesDataTable.ApiUrl = $"/api/Notes/GetNotesPage?TagType=-1&TagTypeId=-1&ViewType=mainView&UserID={PanelRequest.UserID}&IsSelectedUserServerAdmin={IsSelectedUserServerAdmin}";
            // Server admins get only the peer-access filter, and everyone else gets the user,
            // location and device filters. First throws if the template has no action with one of
            // these IDs.
            NotesDataTable.Template.Actions.First(x => x.ID == "peerAccessMainFilterAction").Visible = IsSelectedUserServerAdmin;
            NotesDataTable.Template.Actions.First(x => x.ID == "usersPeersFilterAction").Visible = !IsSelectedUserServerAdmin;
            NotesDataTable.Template.Actions.First(x => x.ID == "locationsFilterAction").Visible = !IsSelectedUserServerAdmin;
            NotesDataTable.Template.Actions.First(x => x.ID == "devicesFilterAction").Visible = !IsSelectedUserServerAdmin;

            // Returning here leaves the table configured but skips the delete and access-request
            // handling below.
            string accessAccessError = CheckAvailableAccess();
            if (!string.IsNullOrEmpty(accessAccessError))
            {
                messageBox.ShowErrorMessage(accessAccessError);

                return;
            }

            // -------------------------- //
            // Notes Repeater events
            // -------------------------- //
            if (!string.IsNullOrEmpty(Request["__EVENTTARGET"]) && Request["__EVENTTARGET"] == "DeleteItem")
            {
                // Convert.ToInt32 returns 0 for a missing argument and throws on non-numeric text,
                // and that exception is not caught here.
                int noteId = Convert.ToInt32(Request["__EVENTARGUMENT"]);

                DeleteNote(noteId);
            }

            if (!string.IsNullOrEmpty(Request["__EVENTTARGET"])
                && Request["__EVENTTARGET"] == "RequestAccess")
            {
                int noteId = Convert.ToInt32(Request["__EVENTARGUMENT"]);

                RequestAccess(noteId);
            }
        }

        #endregion // PageBase events

        #region Toolbar button click

        protected void btnAddNote_OnClick(object sender, EventArgs e)
        {
            Response.Redirect(
                EditUrl(DocumentationPageTypes.NoteNew.ToString(),
                $"UserID={PanelRequest.UserID}"), true);
        }

        #endregion // Toolbar button click

        #region NotesDataTable events

        /// <summary>
        /// This is the grid's command path to the same two actions as the raw postback branch in
        /// Page_Load, with the note ID carried in CommandArgument.
        /// </summary>
        protected void NotesDataTable_OnRowCommand(object s, System.Web.UI.WebControls.CommandEventArgs e)
        {
            if (e.CommandName == "DeleteItem")
            {
                int noteId = Convert.ToInt32(e.CommandArgument);

                DeleteNote(noteId);
            }

            if (e.CommandName == "RequestAccess")
            {
                int noteId = Convert.ToInt32(e.CommandArgument);

                RequestAccess(noteId);
            }
        }

        #endregion // NotesDataTable events

        #region DataAction

        /// <summary>
        /// Failures are only reported. Nothing is reloaded or redirected here afterwards.
        /// </summary>
        private void DeleteNote(int noteId)
        {
            try
            {
                ES.Services.Notes.DeleteNote(noteId);
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("An error occurred while deleting a note. Try again later.", ex);
            }
        }

        /// <summary>
        /// Records an access request from the logged-in user for a note owned by the selected user,
        /// then reloads the page.
        /// </summary>
        private void RequestAccess(int noteId)
        {
            try
            {
                // References to accesses are created after confirming the request for sharing this note and this operation requires the AccessItemId to build the confirmation page URL
                var confirmPageUrl = AccessItemsHelper.GetConfirmationPageUrl(
                    noteId, PanelSecurity.LoggedUserId, LinkedItemType.Note, TagType, TagTypeId, PanelSecurity.SelectedUserId);

                // Combines the current request URL with the confirmation page path to form the
                // absolute link sent with the request.
                var callbackUrl = AccessItemsHelper.CreateFullUrl(HttpContext.Current.Request.Url, confirmPageUrl);

                // The logged-in user is passed both as requester and as creator, with status
                // Requested and a UTC timestamp.
                ES.Services.AccessItems.RequestAccess(noteId,
                    LinkedItemType.Note,
                    PanelSecurity.LoggedUserId,
                    PanelSecurity.SelectedUserId,
                    PanelSecurity.LoggedUserId,
                    AccessStatus.Requested, callbackUrl, DateTime.UtcNow);


                Response.Redirect(CurrentUrl);
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("An error occurred while deleting a note. Try again later.", ex);
                // On failure the table is pointed at the tab-view query for the current tag and
                // item instead of the main view.
                NotesDataTable.ApiUrl = $"/api/Notes/GetNotesPage?TagType={(int)TagType}&TagTypeId={TagTypeId}&ViewType=tabView&ItemID={PanelRequest.ItemID}";
            }
        }

        #endregion // DataAction
    }
}
