/*
 * Configures a report task with a recipient email and an organization choice. The organization
 * dropdown is filled from the current space's organizations, after an "All Hosted Orgs" entry with
 * value "0". SetParameters stages the stored organization in a text box and selects it only if the
 * dropdown has a matching item. GetParameters saves the dropdown's value.
 */
using System;
using System.Security.Policy;
using System.Web.UI.WebControls;
using TalleRex.Components;
using TalleRex.Portal.SkinControls;
using TalleRex.Providers.HostedSolution;
using ListItem = System.Web.UI.WebControls.ListItem;

namespace TalleRex.Portal.ScheduleTaskControls
{
	public partial class DevicesMissingUpdatesReport : UserControls.ScheduleTaskView.EmptyView
	{
		readonly string EMAIL = "EMAIL";
		readonly string ORGANIZATION_ID = "ORGANIZATION_ID";

		protected void Page_Load(object sender, EventArgs e)
		{
			txtOrganizationId.Text = "";
		}

		protected void Page_Init(object sender, System.EventArgs e)
		{
			ddlOrganizationId.DataBind();
		}

		public override void SetParameters(ScheduleTaskParameterInfo[] parameters)
		{
			base.SetParameters(parameters);
			SetParameter(txtEmail, EMAIL);
			SetParameter(txtOrganizationId, ORGANIZATION_ID);
			// A stored value with no matching item leaves the dropdown's existing selection
			// unchanged.
			if (ddlOrganizationId.Items.FindByValue(txtOrganizationId.Text) != null)
				ddlOrganizationId.SelectedValue = txtOrganizationId.Text;
		}

		public override ScheduleTaskParameterInfo[] GetParameters()
		{

			var email = GetParameter(txtEmail,  EMAIL);
			var organizationId = GetParameter(ddlOrganizationId, ORGANIZATION_ID);

			return new[] {  email, organizationId  };
		}

		protected void ddlOrganizationId_DataBinding(object sender, System.EventArgs e)
		{
			BootstrapDropDownList ddlOrganizationId = (BootstrapDropDownList)sender;

			Organization[] orgs = ES.Services.Organizations.GetOrganizations(PanelRequest.SpaceID, true);

			ddlOrganizationId.Items.Add(new ListItem() { Value = "0", Text = "All Hosted Orgs" });
			foreach (var org in orgs)
			{
				// Organizations with an empty OrganizationId are skipped, and each item's value is
				// the numeric Id rather than OrganizationId.
				if (!string.IsNullOrEmpty(org.OrganizationId))
				{
					ddlOrganizationId.Items.Add(new ListItem() { Value = org.Id.ToString(), Text = org.Name });
				}
			}
		}
	}
}
