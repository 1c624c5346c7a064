/*
 * Edits the settings of a scheduled import task: the target organization and, where the location
 * selector allows it, a location. SetParameters rebuilds the organization list, restores the saved
 * organization and location, and rebinds the selector. GetParameters copies the selector's
 * location back into a text box before reading both values. PreRender hides the location row
 * unless the selector allows locations.
 */
using System;
using System.Web.UI.HtmlControls;
using TalleRex.Portal.UserControls.ScheduleTaskView;
using TalleRex.Portal.ExchangeServer.UserControls;
using TalleRex.EnterpriseServer;
using TalleRex.Providers.HostedSolution;
using TalleRex.Portal.SkinControls;
using System.Web.UI.WebControls;

namespace TalleRex.Portal.ScheduleTaskControls
{
	public class ImportFromAdTask : EmptyView
	{
		private static readonly string ORGANIZATION_ID = "ORGANIZATION_ID";
		private static readonly string LOCATION_ID = "LOCATION_ID";

		protected Label lblOrganizationId;
		protected TextBox txtOrganizationId;
		protected BootstrapDropDownList ddlOrganizationId;
		protected HtmlTableRow LocationRow;
		protected TextBox txtLocationId;
		protected Label lblLocationId;
		protected LocationSelector locationSelector;


		protected void Page_PreRender(object sender, EventArgs e)
		{
			LocationRow.Visible = locationSelector.IsLocationAllowed;
		}

		public override void SetParameters(ScheduleTaskParameterInfo[] parameters)
		{
			// Bound before the saved organization is looked up; BindOrganizations clears the list
			// first, so repeated calls do not duplicate items.
			BindOrganizations();


			base.SetParameters(parameters);


			SetParameter(txtOrganizationId, ORGANIZATION_ID);

			if (ddlOrganizationId.Items.FindByValue(txtOrganizationId.Text) != null)
				ddlOrganizationId.SelectedValue = txtOrganizationId.Text;

			
			SetParameter(txtLocationId, LOCATION_ID);

			locationSelector.LocationId = txtLocationId.Text;

			locationSelector.BindLocations();
		}

		private void BindOrganizations()
		{
			Organization[] orgs = ES.Services.Organizations.GetOrganizations(PanelRequest.SpaceID, true);

			ddlOrganizationId.Items.Clear();

			foreach (Organization org in orgs)
				if (!string.IsNullOrEmpty(org.OrganizationId))
					ddlOrganizationId.Items.Add(new ListItem { Value = org.OrganizationId, Text = org.Name });
		}

		public override ScheduleTaskParameterInfo[] GetParameters()
		{
			// set location
			txtLocationId.Text = locationSelector.LocationId;
			
			ScheduleTaskParameterInfo organizationIdParameter = GetParameter(ddlOrganizationId, ORGANIZATION_ID);
			ScheduleTaskParameterInfo locationIdParameter = GetParameter(txtLocationId, LOCATION_ID);

			return new[] { organizationIdParameter, locationIdParameter };
		}

		protected void ddlOrganizationId_OnSelectedIndexChanged(object sender, EventArgs e)
		{
			// Only the location list is rebound when the organization changes.
			locationSelector.BindLocations();
		}
	}
}
