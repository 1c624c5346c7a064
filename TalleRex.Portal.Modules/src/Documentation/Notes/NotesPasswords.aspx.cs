/*
 * Lists the passwords linked to a note under the shared note tabs; after the access check passes,
 * the first load sets the grid's tag filter to the note.
 */
using TalleRex.Portal.Code.Framework.Documentation.Notes;
using TalleRex.Portal.UserControls;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace TalleRex.Portal.Documentation.Notes
{
    public class NotesPasswords : TalleRexDocumentationModule
    {
        protected NotesLogTabs tabs;
        protected SimpleMessageBox messageBox;
        protected TalleRex.Portal.Documentation.Passwords.PasswordsViewGrid passwordsViewGrid;

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // A non-empty result means access is refused: the message is shown, and the grid
                // filter is never set.
                string result = CheckAvailableAccess();
                if (!string.IsNullOrEmpty(result))
                {
                    messageBox.ShowErrorMessage(result);
                    return;
                }
                // Set only on the first request, not on postbacks; a non-numeric linkedItemId
                // throws and is caught below.
                if (!IsPostBack)
                {
                    // The grid is filtered by the Note tag type and the note's linkedItemId.
                    // A missing query value converts to 0.
                    passwordsViewGrid.ViewTagType = (int)EnterpriseServer.Base.Documentation.Tags.TagType.Note;
                    passwordsViewGrid.ViewTagTypeId = Convert.ToInt32(Request.QueryString["linkedItemId"]);
                }
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("Error occurred while loading passwords. Please, try again later.", ex);
            }
        }
    }
}
