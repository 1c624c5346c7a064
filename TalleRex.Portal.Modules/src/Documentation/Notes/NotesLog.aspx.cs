/*
 * Shows a note's change log: Page_Load points the data table at the notes-log API for
 * LinkedItemId, then runs the access check.
 */
using TalleRex.Portal.Code.Framework.Documentation.Notes;
using TalleRex.Portal.UserControls;
using System;
using System.Web.UI.WebControls;

namespace TalleRex.Portal.Documentation.Notes
{
    public class NotesLog : TalleRexDocumentationModule
    {
        protected NotesLogTabs tabs;
        protected SimpleMessageBox messageBox;
        protected TalleRex.Portal.SkinControls.CynedexDataTable NotesLogDataTable;
        protected Localize locTitle;
        protected TalleRex.Portal.SkinControls.BootstrapDropDownList FilterColumn;

        protected void Page_Load(object sender, EventArgs e)
        {

            // Set before the access check, so it is assigned even when the check fails;
            // LinkedItemId 42 gives /api/NotesLog/GetNotesLogPage?NoteId=42.
            NotesLogDataTable.ApiUrl = string.Format("/api/NotesLog/GetNotesLogPage?NoteId={0}", LinkedItemId);

            string result = CheckAvailableAccess();
            if (!string.IsNullOrEmpty(result))
            {
                messageBox.ShowErrorMessage(result);
                return;
            }
        }
    }
}
