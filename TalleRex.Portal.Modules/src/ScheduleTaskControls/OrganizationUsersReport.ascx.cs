/*
 * Edits the settings of a scheduled organization users report: the address to mail, the
 * organization, and whether to remove the schedule after it runs. Page_Init binds the organization
 * drop-down from the organizations returned for the current space. SetParameters restores saved
 * values and selects the saved organization if it is listed. GetParameters saves the organization
 * from the drop-down.
 */
using System;
using System.Web.UI.WebControls;
using TalleRex.Portal.UserControls.ScheduleTaskView;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.UserControls;
using TalleRex.Providers.HostedSolution;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.SpaceReports;

namespace TalleRex.Portal.ScheduleTaskControls
{
	public class OrganizationUsersReport : EmptyView
	{
		private static readonly string EMAIL = "EMAIL";
		private static readonly string ORGANIZATION_ID = "ORGANIZATION_ID";
		private static readonly string REMOVE_SCHEDULE_AFTER_EXECUTION = "REMOVE_SCHEDULE_AFTER_EXECUTION";

		protected Label lblMail;
		protected TextBox txtMail;
		protected Label lblOrganizationId;
		protected TextBox txtOrganizationId;
		protected BootstrapDropDownList ddlOrganizationId;
		protected SimpleCheckBox cbRemoveScheduleAfterExecution;


		protected void Page_Load(object sender, EventArgs e)
		{

		}

		protected void Page_Init(object sender, EventArgs e)
		{
			ddlOrganizationId.DataBind();
		}

		public override void SetParameters(ScheduleTaskParameterInfo[] parameters)
		{
			base.SetParameters(parameters);

			SetParameter(txtMail, EMAIL);
			// A saved organization that is not in the list stays unselected, so the next save
			// stores the drop-down's current value instead.
			SetParameter(txtOrganizationId, ORGANIZATION_ID);

			if (ddlOrganizationId.Items.FindByValue(txtOrganizationId.Text) != null)
				ddlOrganizationId.SelectedValue = txtOrganizationId.Text;
			SetParameter(cbRemoveScheduleAfterExecution, REMOVE_SCHEDULE_AFTER_EXECUTION);
		}

		public override ScheduleTaskParameterInfo[] GetParameters()
		{
			var mailParameter = GetParameter(txtMail, EMAIL);
			var organizationIdPathParameter = GetParameter(ddlOrganizationId, ORGANIZATION_ID);
			var cbRemoveScheduleAfterExecutionParameter = GetParameter(cbRemoveScheduleAfterExecution, REMOVE_SCHEDULE_AFTER_EXECUTION);

			return new[] { mailParameter, organizationIdPathParameter, cbRemoveScheduleAfterExecutionParameter };
		}

		protected void ddlOrganizationId_DataBinding(object sender, EventArgs e)
		{
			var ddl = (BootstrapDropDownList) sender;

			Organization[] orgs = ES.Services.Organizations.GetOrganizations(PanelRequest.SpaceID, true);

			// Item values are the OrganizationId string rather than the numeric Id; organizations
			// without one are skipped.
			foreach (Organization org in orgs)
				if (!string.IsNullOrEmpty(org.OrganizationId))
					ddl.Items.Add(new ListItem { Value = org.OrganizationId, Text = org.Name });
		}
	}
}
