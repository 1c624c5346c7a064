/*
 * Shows and changes the automatic renewal flag of one registered domain, chosen by the RecordId
 * query value. The first load sets the checkbox from the domain's current RenewAuto value. Saving
 * sends the checkbox state to the registrar service for the current package and returns to the
 * domain's edit view. A failure keeps the page open and shows the error.
 */
using System;
using TalleRex.EnterpriseServer.Base.DomainRegistrar;


namespace TalleRex.Portal.DomainRegistrar
{
	public partial class Domains_SetRenewAuto : TalleRexModuleBase
	{
		private DomainRegistrarDomain _domain;

		protected void Page_Load(object sender, EventArgs e)
		{
			if (!IsPostBack)
			{
				lblCaption.Text = Domain.ToString();
				// This second read of Domain comes from _domain, with no further service call.
				chkRenewAuto.Checked = Domain.RenewAuto;
			}
		}

		protected void btnSave_Click(object sender, EventArgs e)
		{
			if (!Page.IsValid)
				return;

			try
			{
				ES.Services.DomainRegistrar.UpdateDomainRenewAuto(PanelSecurity.PackageId,
				                                                                   RecordId,
				                                                                   chkRenewAuto.Checked);

				RedirectToDomain();
			}
			catch (Exception ex)
			{
				ShowErrorMessage("REQUEST_COMPLETE", ex);
			}
		}

		protected void btnCancel_Click(object sender, EventArgs e)
		{
			RedirectToDomain();
		}

		public int RecordId
		{
			get { return PanelRequest.GetInt("RecordId"); }
		}

		private void RedirectToDomain()
		{
			Response.Redirect(PortalUtils.NavigatePageURL(
				"SpaceDomains", "UserID", PanelSecurity.SelectedUserId.ToString(),
				"moduleDefId=Domains", "ctl=edit_item", "SpaceID=" + PanelRequest.SpaceID,
				"DomainID=" + PanelRequest.DomainID));
		}

		private DomainRegistrarDomain Domain
		{
			get { return _domain ?? (_domain = ES.Services.DomainRegistrar.GetRegistredDomain(PanelSecurity.PackageId, RecordId)); }
		}
	}
}
