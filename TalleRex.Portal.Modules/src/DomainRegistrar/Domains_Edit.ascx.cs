/*
 * Edits a registered domain's four contacts and its name servers, and shows its auth code on
 * demand. The domain id comes straight from the DomainID request value, and each action passes it
 * to the registrar service. Bind loads the domain and fills the contact controls and both
 * name-server views. It runs on first load and again after a name-server save, so the page shows
 * what the service now holds.
 */
using System;
using System.Linq;
using TalleRex.EnterpriseServer.Base.DomainRegistrar;

using Localize = System.Web.UI.WebControls.Localize;

namespace TalleRex.Portal.DomainRegistrar
{
	public partial class Domains_Edit : TalleRexModuleBase
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			if (!IsPostBack)
			{
				Bind();
			}
		}

		private void Bind()
		{
			var info = ES.Services.DomainRegistrar.GetRegistredDomainDirectly(CynedexDomainId);

			contactRegistrantContact.ContactInfo = info.ContactRegistrant;
			contactAdminContact.ContactInfo = info.ContactAdmin;
			contactTech.ContactInfo = info.ContactTech;
			contactBilling.ContactInfo = info.ContactBilling;

			// A null name-server list is treated as empty, so both the label (one server per line)
			// and the semicolon-joined editor value become empty strings.
			lblNameServersVal.Text = string.Join("<br/>", info.NameServers ?? new string[0]);
			nameServers.Value = string.Join(";", info.NameServers ?? new string[0]);
		}

		private int CynedexDomainId
		{
			// int.Parse throws if DomainID is missing or not a number.
			get { return int.Parse(Request["DomainID"]); }
		}

		protected void btnSave_Click(object sender, EventArgs e)
		{
			Save();
		}

		protected void btnCancel_Click(object sender, EventArgs e)
		{
			GoBack();
		}

		protected void btnSaveExit_Click(object sender, EventArgs e)
		{
			// The page is left only when the save succeeded, so the error message from a failed
			// save stays visible.
			if(Save())
				GoBack();
		}

		private bool Save()
		{
			try
			{
				ES.Services.DomainRegistrar.UpdateDomainContacts(CynedexDomainId,
				                                                 contactRegistrantContact.ContactInfo,
				                                                 contactAdminContact.ContactInfo,
				                                                 contactTech.ContactInfo,
				                                                 contactBilling.ContactInfo);

				ShowSuccessMessage("REQUEST_COMPLETE");
				return true;
			}
			catch (Exception e)
			{
				ShowErrorMessage("REQUEST_COMPLETE", e);
				return false;
			}
		}
		private void GoBack()
		{
			Response.Redirect(EditUrl("DomainID", PanelRequest.DomainID.ToString(), "edit_item", 
				"SpaceID=" + PanelSecurity.PackageId));
		}

		protected void btnSaveNameServers_Click(object sender, EventArgs e)
		{
			try
			{
				// The hidden flag is cleared before the call, so it is reset whether or not the
				// update succeeds.
				hdnNameServersDialogIsShown.Value = string.Empty;
				// Empty pieces are dropped, so "a;;b;" sends just a and b.
				ES.Services.DomainRegistrar.UpdateNameServers(CynedexDomainId,                                                              
				                                              nameServers.Value.Split(';').Where(o => !string.IsNullOrEmpty(o)).ToArray());

				ShowSuccessMessage("REQUEST_COMPLETE");
			}
			catch (Exception ex)
			{
				ShowErrorMessage("REQUEST_COMPLETE", ex);
			}

			Bind();
		}

		protected void btnShowAuthCode_OnClick(object sender, EventArgs e)
		{
			try
			{
				lblAuthCodeVal.Text = ES.Services.DomainRegistrar.GetRegistredDomainDirectly(CynedexDomainId).AuthCode;
				lblAuthCodeVal.Visible = true;
				btnShowAuthCode.Visible = false;
			}
			catch (Exception ex)
			{
				ShowErrorMessage("REQUEST_COMPLETE", ex);
			}
		}
	}
}
