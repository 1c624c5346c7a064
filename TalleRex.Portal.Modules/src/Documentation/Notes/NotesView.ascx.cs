/*
 * Read-only notes listing: it hands the query string's tag type and tag id to notesViewGrid and
 * gives the page a title with the list icon.
 */
using System;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.Portal.Code.Framework.Documentation.Notes;
using TalleRex.Portal.UserControls;

namespace TalleRex.Portal.Documentation.Notes
{
    public partial class NotesView : TalleRexDocumentationModule
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // Runs on every request, postbacks included. A non-empty message means access is
                // denied, and nothing else on the page is set up.
                var msgError = CheckAvailableAccess();
                if (!string.IsNullOrEmpty(msgError))
                {
                    messageBox.ShowErrorMessage(msgError);
                    return;
                }

                if (!IsPostBack)
                {
                    TagType viewTagType;
                    // An unknown or missing tagType leaves the enum's zero value, and a missing
                    // tagTypeId converts to 0, so the grid always receives numbers.
                    Enum.TryParse(Request.QueryString["tagType"], out viewTagType);



                    notesViewGrid.ViewTagType = (int) viewTagType;
                    notesViewGrid.ViewTagTypeId = Convert.ToInt32(Request.QueryString["tagTypeId"]);
                    
                    CreateNotesTitel(viewTagType);
                }
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("Error occurred while loading notes. Please, try again later.", ex);
            }
        }

        private void CreateNotesTitel(TagType tType)
        {
            notesPageTitle.TitlePage = GetNotesTitlePage(tType);
            notesPageTitle.VisibleActionIcon = ActionIconTypes.List;
            notesPageTitle.TitleDisplayName = GetNotesTitleDisplayName(tType);
        }


    }
}
