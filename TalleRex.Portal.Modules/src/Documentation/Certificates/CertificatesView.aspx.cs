/*
 * Lists certificates for a tag. After the access check, the first load reads tagType and tagTypeId
 * from the query string, hands them to the grid and builds the page title from the tag type. Any
 * exception is shown in the message box.
 */
using TalleRex.Portal.Code.Framework.Documentation.Notes;
using TalleRex.Portal.UserControls;
using System;

namespace TalleRex.Portal.Documentation.Certificates
{
    public partial class CertificatesView : TalleRexDocumentationModule
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                var availabilityMessage = CheckAvailableAccess();

                if (!String.IsNullOrEmpty(availabilityMessage))
                {
                    messageBox.ShowErrorMessage(availabilityMessage);
                    return;
                }

                if (!IsPostBack)
                {
                    // An unparseable tagType becomes the enum's zero value, and the grid receives
                    // it as an int.
                    Enum.TryParse(Request.QueryString["tagType"], out EnterpriseServer.Base.Documentation.Tags.TagType tagType);

                    certificatesViewGrid.ViewTagType = (int)tagType;
                    // A missing tagTypeId gives 0, and a non-numeric one throws FormatException
                    // into the catch below.
                    certificatesViewGrid.ViewTagTypeId = Convert.ToInt32(Request.QueryString["tagTypeId"]);

                    CreateCertificatesTitel(tagType);
                }
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("Error occurred while loading certificates. Please, try again later.", ex);
            }
        }

        private void CreateCertificatesTitel(EnterpriseServer.Base.Documentation.Tags.TagType tType)
        {
            certificatesPageTitle.TitlePage = GetNotesTitlePage(tType);
            certificatesPageTitle.VisibleActionIcon = ActionIconTypes.List;
            certificatesPageTitle.TitleDisplayName = GetNotesTitleDisplayName(tType);
        }
    }
}
