/*
 * Hosts the gallery on a tag-scoped page: on the first request it passes the query-string tag type
 * and id to the gallery, hides its manage and add-album buttons and sets the title. The child's
 * Page_Load runs after this one, so it sees these values.
 */
using System;
using TalleRex.Portal.Code.Framework.Documentation.Notes;
using TalleRex.Portal.Code.Helpers;
using TalleRex.EnterpriseServer.Base.Documentation;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;


namespace TalleRex.Portal.Documentation.PhotoGallery
{
    public partial class PhotoGalleryView : TalleRexDocumentationModule
    {
        #region Events

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (!IsPostBack)
                {
                    TagType tType;
                    // A missing or unparsable tagType leaves tType at the enum default; the return
                    // value is ignored.
                    Enum.TryParse(Request.QueryString["tagType"], out tType);

                    phtGallery.SelectedTagType = tType;
                    // A missing tagTypeId becomes 0; non-numeric text throws and is shown below.
                    phtGallery.SelectedTagTypeId = Convert.ToInt32(Request.QueryString["tagTypeId"]);
                    phtGallery.HideManageButton = true;
                    phtGallery.HideAddAlbumButton = true;
                    CreateNotesTitel(tType);
                }
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("Error occurred while loading notes. Please, try again later.", ex);
            }
        }

        #endregion

        #region Page methods

        private void CreateNotesTitel(TagType tType)
        {
            notesPageTitle.TitlePage = GetNotesTitlePage(tType);
            notesPageTitle.VisibleActionIcon = UserControls.ActionIconTypes.List;
            notesPageTitle.TitleDisplayName = GetNotesTitleDisplayName(tType);

        }
        #endregion
    }
}
