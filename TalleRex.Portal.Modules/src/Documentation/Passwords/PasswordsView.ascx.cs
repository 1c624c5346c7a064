/*
 * Shows the password list for one tag context. After the access check, the first request parses
 * tagType and tagTypeId from the query string, hands them to the embedded grid and sets the page
 * title from the tag type. Errors go to the message box.
 */
using System;
using System.Web;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.Portal.Code.Framework.Documentation.Notes;
using TalleRex.Portal.UserControls;

namespace TalleRex.Portal.Documentation.Passwords
{
    public partial class PasswordsView : TalleRexDocumentationModule
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                string accessMessage = CheckAvailableAccess();
                if (!String.IsNullOrEmpty(accessMessage))
                {
                    messageBox.ShowErrorMessage(accessMessage);
                    return;
                }

                if (!IsPostBack)
                {
                    TagType tType;
                    // A missing or unparsable tagType leaves tType at the enum default, and a
                    // missing tagTypeId becomes 0 through Convert.ToInt32. A non-numeric tagTypeId
                    // throws and is reported by the catch below.
                    Enum.TryParse(Request.QueryString["tagType"], out tType);

                    passwordsViewGrid.ViewTagType = (int)tType;
                    passwordsViewGrid.ViewTagTypeId = Convert.ToInt32(Request.QueryString["tagTypeId"]);

                    CreatePasswordsTitel(tType);
                }
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("Error occurred while loading passwords. Please, try again later.", ex);
            }
        }

        private void CreatePasswordsTitel(TagType tType)
        {
            passwordsPageTitle.TitlePage = GetNotesTitlePage(tType);
            passwordsPageTitle.VisibleActionIcon = ActionIconTypes.List;
            passwordsPageTitle.TitleDisplayName = GetNotesTitleDisplayName(tType);
        }
    }
}
