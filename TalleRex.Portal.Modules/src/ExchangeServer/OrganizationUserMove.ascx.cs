/*
 * Moves an organization user to another organization in the same space, optionally changing
 * display name, login and domain, with a required password. The first load fills the title, a list
 * of the space's other organizations, and the current UPN split into account and domain. The
 * chosen destination lives in ViewState. It starts as the current organization, which BindSettings
 * treats as "none" and answers with an empty domain list. A move is sent only when the page is
 * valid, the destination differs from the current organization, and the password is not blank. A
 * negative result is shown as a message; any other result redirects to the destination's user
 * list.
 */
using System;
using System.Web.UI.WebControls;
using TalleRex.Portal.ExchangeServer.UserControls;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.Portal.ExchangeServer
{
	public class OrganizationUserMove : TalleRexModuleBase
	{
		private ExchangeAccount currentAccount;

		protected Image Image1;
		protected Localize locTitle;
		protected Portal.UserControls.SimpleMessageBox messageBox;
		protected CollapsiblePanel secSelectOrganizationMove;
		protected Panel panelMoveOptions;
		protected Localize Localize1;
		protected SkinControls.BootstrapDropDownList ddlSpaceOrgs;
		protected CollapsiblePanel secUserSettings;
		protected Panel panelUserSettings;
		protected Localize locUserPrincipalName;
		protected Label lblUserPrincipalName;
		protected Localize locLoginName;
		protected UserControls.EmailAddress upn;
		protected Localize locDisplayName;
		protected TextBox txtDisplayName;
		protected RequiredFieldValidator valRequireDisplayName;
		protected Portal.UserControls.PasswordControlTable password;
		protected Button btnMoveUser;
		protected Button btnCancel;
		protected ValidationSummary ValidationSummary1;

		private int destinationItemID
		{
			// Returns 0 when nothing is stored yet.
			get { return (int?)ViewState["destinationItemID"] ?? 0; }
			set { ViewState["destinationItemID"] = value; }
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			if (IsPostBack)
			{
				return;
			}

			// Starting at the current organization means no destination is chosen until the
			// dropdown changes.
			destinationItemID = PanelRequest.ItemID;
			BindData();
		}

		

		private void BindData()
		{
			try
			{
				currentAccount = ES.Services.ExchangeServer.GetAccount(PanelRequest.ItemID, PanelRequest.AccountID);
				// locTitle.Text is used as a format string with {0} filled by the display name;
				// this runs only once, on the first load.
				locTitle.Text = string.Format(locTitle.Text, currentAccount.DisplayName);
				BindSpaceOrgs();
				BindSettings();
			}
			catch (Exception ex)
			{
				messageBox.ShowErrorMessage("EXCHANGE_MOVE_USER", ex);
			}
		}

		private void BindSettings()
		{

			var account = ES.Services.Organizations.GetUserGeneralSettings(PanelRequest.ItemID, PanelRequest.AccountID);

			//Get available domain names
			if (destinationItemID != PanelRequest.ItemID)
			{
				var allDomains = ES.Services.Organizations.GetOrganizationDomains(destinationItemID);
				upn.DomainList = allDomains;
			}
			else
			{
				// No other organization is chosen yet, so no domains are offered.
				upn.DomainList =new OrganizationDomainName[0];
			}
			

			txtDisplayName.Text = account.DisplayName;
			lblUserPrincipalName.Text = account.UserPrincipalName;
			
			if (!string.IsNullOrEmpty(account.UserPrincipalName))
			{
				// Splitting "a@b" gives account "a" and domain "b". With no "@", only the account
				// is set and the domain keeps its previous value.
				var nameParts = account.UserPrincipalName.Split('@');

				upn.AccountName = nameParts[0];

				if (nameParts.Length > 1) upn.DomainName = nameParts[1];
			}
			
		}

		private void BindSpaceOrgs()
		{
			var orgHelper = new OrganizationsHelper();
			var orgs = orgHelper.GetOrganizations(PanelSecurity.PackageId, false);
			// Walks the rows backwards so that removing a row cannot shift the next one out of
			// reach; this drops the current organization from the choices.
			for (var i = orgs.Rows.Count - 1; i >= 0; i--)
			{
				var dr = orgs.Rows[i];
				if ((int)dr["ItemID"] == PanelRequest.ItemID)
				{
					dr.Delete();
				}
			}
			
			ddlSpaceOrgs.DataSource = orgs;
			ddlSpaceOrgs.DataTextField = "ItemName";
			ddlSpaceOrgs.DataValueField = "ItemID";
			ddlSpaceOrgs.DataBind();

			// The placeholder's value is its text, which TryParse rejects, so choosing it yields
			// destination 0.
			ddlSpaceOrgs.Items.Insert(0, "--Select--");			
		}

		protected void ddlSpaceOrgs_SelectedIndexChanged(object sender, EventArgs e)
		{
			var itemId = 0;
			// A failed parse leaves itemId at 0, which clears the domain list instead of
			// rebinding.
			int.TryParse(ddlSpaceOrgs.SelectedValue, out itemId);
			destinationItemID = itemId;
			
			if (destinationItemID == 0)
			{
				
				upn.DomainList = new OrganizationDomainName[0];
				return;
			}

			BindSettings();
		}

		protected void btnMoveUser_Click(object sender, EventArgs e)
		{
			if (!Page.IsValid)
			{
				return;
			}

			try
			{
				var result = -1;
				var pass = password.Password;

				

				// Any of these cases returns with no message shown.
				if (destinationItemID < 1
				    || destinationItemID == PanelRequest.ItemID
				    || string.IsNullOrWhiteSpace(pass))
				{
					return;
				}

				// Display name is trimmed; account and domain are lowercased before the move.
				result = ES.Services.Organizations.MoveUserAnotherOrganization(PanelRequest.ItemID, destinationItemID,
					PanelRequest.AccountID,
					txtDisplayName.Text.Trim(),
					upn.AccountName.ToLower(),
					upn.DomainName.ToLower(),
					pass);

				// Negative values are result codes shown through ShowResultMessage.
				if (result < 0)
				{
					messageBox.ShowResultMessage(result);
					return;
				}

				Response.Redirect(EditUrl("ItemID", destinationItemID.ToString(),
					"users", "SpaceID=" + PanelSecurity.PackageId));
			}
			catch (Exception ex)
			{
				messageBox.ShowErrorMessage("EXCHANGE_MOVE_USER", ex);
			}
		}

		protected void btnCancel_Click(object sender, EventArgs e)
		{
			Response.Redirect(EditUrl("ItemID", PanelRequest.ItemID.ToString(),
				"users", "SpaceID=" + PanelSecurity.PackageId));
		}
	}
}
