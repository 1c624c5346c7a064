/*
 * Configures a scheduled task with a month offset, two notification flags and email addresses.
 * Page_Init data-binds the month dropdown, whose handler fills it with fixed offsets.
 * SetParameters stages the stored offset in a text box and copies it into the dropdown, and
 * GetParameters reads the offset back from the dropdown.
 */
using System;
using TalleRex.Portal.SkinControls;

namespace TalleRex.Portal.ScheduleTaskControls
{
	public partial class AzureUtilizationRecordsRestore : UserControls.ScheduleTaskView.EmptyView
	{
		protected void Page_Init(object sender, EventArgs e)
		{
			ddlMonthForRestore.DataBind();
		}

		protected void Page_Load(object sender, EventArgs e)
		{
		}

		public override void SetParameters(ScheduleTaskParameterInfo[] parameters)
		{
			base.SetParameters(parameters);
			SetParameter(txtMonthForRestore, "MONTH_FROM_CURRENT");
			SetParameter(chkNotifyOnFail, "NOTIFY_ON_FAIL");
			SetParameter(chkNotifyOnSuccess, "NOTIFY_ON_SUCCESS");
			SetParameter(txtEmail, "EMAIL_ADDRESSES_TO_NOTIFY");
			// The stored offset must equal one of the dropdown values "0" to "6" for this
			// assignment to select an item.
			ddlMonthForRestore.SelectedValue = txtMonthForRestore.Text;
		}

		public override ScheduleTaskParameterInfo[] GetParameters()
		{
			// The month is read from the dropdown, not the staging text box, so the user's current
			// selection is what gets saved.
			var monthFromCurrent = GetParameter(ddlMonthForRestore, "MONTH_FROM_CURRENT");
			var notifyOnFail = GetParameter(chkNotifyOnFail, "NOTIFY_ON_FAIL");
			var notifyOnSuccess = GetParameter(chkNotifyOnSuccess, "NOTIFY_ON_SUCCESS");
			var emailAddrToNotify = GetParameter(txtEmail, "EMAIL_ADDRESSES_TO_NOTIFY");

			return new[] {monthFromCurrent, notifyOnFail, notifyOnSuccess, emailAddrToNotify };
		}

		protected void ddlMonthForRestore_OnDataBinding(object sender, EventArgs e)
		{
			BootstrapDropDownList ddlMonthForRestore = (BootstrapDropDownList) sender;

			// Each value counts months back from the current one, so "2" means two months before
			// it.
			ddlMonthForRestore.Items.Add(new System.Web.UI.WebControls.ListItem("Current Month", "0"));
			ddlMonthForRestore.Items.Add(new System.Web.UI.WebControls.ListItem("First Month before Current", "1"));
			ddlMonthForRestore.Items.Add(new System.Web.UI.WebControls.ListItem("Second Month before Current", "2"));
			ddlMonthForRestore.Items.Add(new System.Web.UI.WebControls.ListItem("Third Month before Current", "3"));
			ddlMonthForRestore.Items.Add(new System.Web.UI.WebControls.ListItem("Fourth Month before Current", "4"));
			ddlMonthForRestore.Items.Add(new System.Web.UI.WebControls.ListItem("Fifth Month before Current", "5"));
			ddlMonthForRestore.Items.Add(new System.Web.UI.WebControls.ListItem("Sixth Month before Current", "6"));
		}
	}
}
