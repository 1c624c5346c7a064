/*
 * Shows a read-only photo gallery for the tag type and tag type id taken from the query string,
 * with its manage and add-album buttons hidden. The title shows the display name of the user named
 * by ItemID and AccountID. Any exception during the first load is shown as an error message
 * instead of breaking the page.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls;
using TalleRex.WebPortal;
using TalleRex.Portal.Code.Framework.Documentation.Notes;
using TalleRex.EnterpriseServer.Base.Documentation.Notes;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.Providers.HostedSolution;


namespace TalleRex.Portal.ExchangeServer
{
	public class OrganizationUserPhotosView : TalleRexDocumentationModule
	{
		protected System.Web.UI.WebControls.Image Image1;
		protected Localize locTitle;
		protected Literal litDisplayName;
		protected SimpleMessageBox messageBox;
		protected TalleRex.Portal.ExchangeServer.UserControls.UserTabs UserTabsId;
		protected TalleRex.Portal.Documentation.PhotoGallery.PhotoGallery phtGallery;

		protected void Page_Load(object sender, EventArgs e)
		{
			try
			{
				if (!IsPostBack)
				{
					TagType tagType;
					// An unknown or missing tagType leaves the enum at its default value, because
					// the TryParse result is not checked.
					Enum.TryParse(Request.QueryString["tagType"], out tagType);
					phtGallery.SelectedTagType = tagType;
					// A missing tagTypeId becomes 0; a non-numeric value throws and is caught
					// below.
					phtGallery.SelectedTagTypeId = Convert.ToInt32(Request.QueryString["tagTypeId"]);   
					phtGallery.HideManageButton = true;
					phtGallery.HideAddAlbumButton = true;
					CreateNotesTitel(tagType);
				}
			}
			catch (Exception ex)
			{
				messageBox.ShowErrorMessage("Error occurred while loading notes. Please, try again later.", ex);
			}
		}

		private void CreateNotesTitel(TagType tType)
		{
			// The display name comes from ItemID and AccountID, not from the tag values given to
			// the gallery.
			OrganizationUser General = ES.Services.Organizations.GetUserGeneralSettings(PanelRequest.ItemID, PanelRequest.AccountID);
			litDisplayName.Text = General?.DisplayName;
		}

	}
}
