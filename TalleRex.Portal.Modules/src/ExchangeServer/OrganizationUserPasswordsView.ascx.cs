/*
 * Shows stored passwords for one organization user. On the first request it shows the user's
 * display name from the general settings. It then points the passwords grid at the Mailboxes tag
 * type with the account id as the tag type id.
 */
using TalleRex.Portal.Code.Framework.Documentation.Notes;
using TalleRex.Portal.Code.Framework.Documentation.Passwords;
using TalleRex.Portal.UserControls;
using TalleRex.EnterpriseServer.Base.Documentation.Password;
using TalleRex.WebPortal;
using TalleRex.Providers.HostedSolution;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ListItem = System.Web.UI.WebControls.ListItem;

namespace TalleRex.Portal.ExchangeServer
{
	public class OrganizationUserPasswordsView : TalleRexModuleBase
	{
		protected System.Web.UI.WebControls.Image Image1;
		protected Localize locTitle;
		protected Literal litDisplayName;
		protected SimpleMessageBox messageBox;
		protected TalleRex.Portal.ExchangeServer.UserControls.UserTabs UserTabsId;
		protected TalleRex.Portal.Documentation.Passwords.PasswordsViewGrid passwordsViewGrid;

		protected void Page_Load(object sender, EventArgs e)
		{
			if (!IsPostBack)
			{
				OrganizationUser General = ES.Services.Organizations.GetUserGeneralSettings(PanelRequest.ItemID, PanelRequest.AccountID);
				// A missing user gives an empty display name through the null-conditional
				// operator.
				litDisplayName.Text = General?.DisplayName;
				// The grid is filtered by the Mailboxes tag type and the account id.
				passwordsViewGrid.ViewTagType = (int)TalleRex.EnterpriseServer.Base.Documentation.Tags.TagType.Mailboxes;
				passwordsViewGrid.ViewTagTypeId = PanelRequest.AccountID;
			}
		}
	}
}
