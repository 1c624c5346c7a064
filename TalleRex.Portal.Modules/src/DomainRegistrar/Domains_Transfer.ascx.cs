/*
 * Orders the transfer of a domain into the current package. The first load fills the period list
 * and shows the shopper section only when the package has no shopper yet. Save validates the form,
 * creates that shopper from the entered password if it is still missing, then orders the transfer
 * with the form's settings. Both save buttons go back to the domain list on success. The check
 * button reports whether the typed name is available.
 */
using System;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Linq;
using TalleRex.EnterpriseServer.Base.DomainRegistrar;

namespace TalleRex.Portal.DomainRegistrar
{
	public partial class Domains_Transfer : TalleRexModuleBase
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			if (!IsPostBack)
			{
				ddlPeriod.DataSource =
					ES.Services.DomainRegistrar.GetAvailablePeriods(PanelSecurity.PackageId).Select(o => new {Text = o, Value = o}).ToArray();
				ddlPeriod.DataBind();

				secShopper.Visible = pnlShopper.Visible = !ES.Services.DomainRegistrar.ShopperExists(PanelSecurity.PackageId);
				buttonPanel.ButtonSaveExitVisible = false;
			}
		}

		private void RedirectToList()
		{
			Response.Redirect(PortalUtils.NavigatePageURL(
				"SpaceDomains", "UserID", PanelSecurity.SelectedUserId.ToString(),
				"moduleDefId=Domains", "SpaceID=" + PanelRequest.SpaceID));
		}

		public bool Save()
		{
			// Both the default group and the "domain" group are validated, so IsValid covers the
			// fields of both.
			Page.Validate("");
			Page.Validate("domain");
			if (!Page.IsValid)
				return false;
			try
			{
				// The shopper check is made again at save time rather than relying on the first
				// load. Once the shopper is created, its section is hidden.
				if (!ES.Services.DomainRegistrar.ShopperExists(PanelSecurity.PackageId))
				{
					ES.Services.DomainRegistrar.CreateOrUpdateShopper(PanelSecurity.PackageId, password.Password);

					secShopper.Visible = pnlShopper.Visible = false;
				}

				ES.Services.DomainRegistrar.OrderDomainTransfer(PanelSecurity.PackageId, 
					txtDomain.Text, 
					int.Parse(ddlPeriod.SelectedValue),
					chkAutoRenew.Checked,
					chkPrivate.Checked,
					txtAuthCode.Text,
					0);

				return true;
			}
			catch (Exception ex)
			{
				ShowErrorMessage("REQUEST_COMPLETE", ex);
				return false;
			}
		}

		protected void btnSave_Click(object sender, EventArgs e)
		{
			if (Save())
				RedirectToList();
		}

		protected void btnSaveExit_Click(object sender, EventArgs e)
		{
			if (Save())
				RedirectToList();
		}

		protected void btnCancel_Click(object sender, EventArgs e)
		{
			RedirectToList();
		}

		protected void btnCheck_OnClick(object sender, EventArgs e)
		{
			try
			{
				var result = ES.Services.DomainRegistrar.CheckDomain(PanelSecurity.PackageId,
				                                                     txtDomain.Text, true);

				var format = GetLocalizedString("lblCheckDomainMessage.Text");
				var text = string.Format(format, result.Name, result.Avail
				                                              	? GetLocalizedString("lblTrue.Text")
				                                              	: GetLocalizedString("lblFalse.Text"));

				// The same message text is shown as a success when the name is available and as an
				// error when it is not.
				if (result.Avail)
				{
					ShowSuccessMessage(text);
				}
				else
				{
					ShowErrorMessage(text);
				}
			}
			catch (Exception ex)
			{
				ShowErrorMessage("REQUEST_COMPLETE", ex);
			}
		}
	}
}
