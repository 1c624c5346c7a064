/*
 * Edits the settings of a scheduled Exchange Online mailbox export: the organization, the mailbox,
 * a store path and whether to remove the schedule once it has run. Page_Init binds the
 * organization drop-down. The mailbox drop-down is rebuilt from the selected organization's O365
 * users, both by SetParameters after it restores the saved organization and whenever the
 * organization selection changes. GetParameters saves the organization and the mailbox from the
 * drop-downs and the other values from their own controls.
 */
using System;
using System.Web.UI.WebControls;
using TalleRex.Portal.UserControls.ScheduleTaskView;
using TalleRex.EnterpriseServer;
using System.Web.UI;
using TalleRex.Portal.SkinControls;
using TalleRex.Providers.HostedSolution;
using System.Linq;


namespace TalleRex.Portal.ScheduleTaskControls
{
	public class ExportExchangeOnlineMailbox : EmptyView
	{
		private static readonly string MAILBOX_SMTP_ADDRESS = "MAILBOX_SMTP_ADDRESS";
		private static readonly string STORE_PATH = "STORE_PATH";
		private static readonly string ITEM_ID = "ITEM_ID";
		private static readonly string REMOVE_SCHEDULE_AFTER_EXECUTION = "REMOVE_SCHEDULE_AFTER_EXECUTION";

		protected Label lblOrganizationId;
		protected TextBox txtOrganizationId;
		protected BootstrapDropDownList ddlOrganizationId;
		protected Label lblMailboxSmtpAddress;
		protected TextBox txtMailboxSmtpAddress;
		protected BootstrapDropDownList ddlMailboxSmtpAddress;
		protected Label lblStorePath;
		protected TextBox txtStorePath;
		protected CheckBox cbRemoveScheduleAfterExecution;
		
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

			SetParameter(txtMailboxSmtpAddress, MAILBOX_SMTP_ADDRESS);
			SetParameter(txtStorePath, STORE_PATH);
			SetParameter(txtOrganizationId, ITEM_ID);

			// The saved organization is selected before MailboxSmtpAddressBind runs, because that
			// method lists the users of whichever organization is selected.
			if (ddlOrganizationId.Items.FindByValue(txtOrganizationId.Text) != null)
				ddlOrganizationId.SelectedValue = txtOrganizationId.Text;
			SetParameter(cbRemoveScheduleAfterExecution, REMOVE_SCHEDULE_AFTER_EXECUTION);
			MailboxSmtpAddressBind();
			// A saved address that is no longer among the organization's O365 users stays
			// unselected, and the next save stores the drop-down's current value.
			if (ddlMailboxSmtpAddress.Items.FindByValue(txtMailboxSmtpAddress.Text) != null)
				ddlMailboxSmtpAddress.SelectedValue = txtMailboxSmtpAddress.Text;
		}

		public override ScheduleTaskParameterInfo[] GetParameters()
		{
			var mailboxSmtpAddressParameter = GetParameter(ddlMailboxSmtpAddress, MAILBOX_SMTP_ADDRESS);
			var storePathParameter = GetParameter(txtStorePath, STORE_PATH);
			var organizationIdPathParameter = GetParameter(ddlOrganizationId, ITEM_ID);
			var cbRemoveScheduleAfterExecutionParameter = GetParameter(cbRemoveScheduleAfterExecution, REMOVE_SCHEDULE_AFTER_EXECUTION);

			return new[] { organizationIdPathParameter, mailboxSmtpAddressParameter, storePathParameter, cbRemoveScheduleAfterExecutionParameter };
		}

		protected void ddlOrganizationId_DataBinding(object sender, EventArgs e)
		{
			var ddl = (BootstrapDropDownList) sender;

			Organization[] orgs = ES.Services.Organizations.GetOrganizations(PanelRequest.SpaceID, true);

			// Item values are the numeric Id, which MailboxSmtpAddressBind parses with int.Parse;
			// organizations without an OrganizationId are skipped.
			foreach (Organization org in orgs)
				if (!string.IsNullOrEmpty(org.OrganizationId))
					ddl.Items.Add(new ListItem { Value = org.Id.ToString(), Text = org.Name });
		}

		protected void MailboxSmtpAddressBind()
		{
			var ddl = this.ddlMailboxSmtpAddress;
			// Requires a selected organization whose value parses as an integer.
			var orgId = int.Parse(ddlOrganizationId.SelectedValue);

			var o365Users =
				ES.Services.Organizations.GetOrganizationUsersPaged(orgId, null, null, null, 0, int.MaxValue, 0, 0, null, "")
					.PageUsers.Where(u => u.IsO365Account);

			// Cleared first so rebinding after an organization change replaces the previous list
			// instead of appending to it.
			ddl.Items.Clear();
			foreach (var user in o365Users)
				ddl.Items.Add(new ListItem { Value = user.UserPrincipalName, Text = user.UserPrincipalName });
		}

		protected void ddlOrganizationId_OnSelectedIndexChanged(object sender, EventArgs e)
		{
			MailboxSmtpAddressBind();
		}
	}
}
