/*
 * Settings form for an audit-log cleanup task. It holds an age in days, three severity check
 * boxes, and cascading drop-downs for source, task and item name. On the first request Page_Init
 * fills the sources from the audit log service, then the tasks of the selected source, then the
 * items of the selected source and task, and changing a selection refills the lists below it.
 * SetParameters loads each saved name into a text box and then points the matching drop-down at
 * it. GetParameters reads the drop-downs, not the text boxes.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls.ScheduleTaskView;

namespace TalleRex.Portal.ScheduleTaskControls
{
	public class CleanAuditLogAdvanced : EmptyView
	{
		private string logSource;
		public const string NumberOfDaysParam = "NUMBER_OF_DAYS";
		public const string SourceNameParam = "SOURCE_NAME";
		public const string TaskNameParam = "TASK_NAME";
		public const string ItemNameParam = "ITEM_NAME";
		public const string IncludeInformation = "INCLUDE_INFORMATION";
		public const string IncludeWarning = "INCLUDE_WARNING";
		public const string IncludeError = "INCLUDE_ERROR";

		protected Label lblSeverity;
		protected SimpleCheckBox chbInformation;
		protected SimpleCheckBox chbWarning;
		protected SimpleCheckBox chbError;
		protected Label lblNumberOfDays;
		protected TextBox txtNumberOfDays;
		protected HtmlGenericControl SourceRow;
		protected Label lblSourceName;
		protected TextBox txtSourceName;
		protected BootstrapDropDownList ddlSourceName;
		protected Label lblTaskName;
		protected TextBox txtTaskName;
		protected BootstrapDropDownList ddlTaskName;
		protected Label lblItemName;
		protected TextBox txtItemName;
		protected BootstrapDropDownList ddlItemName;

		public string LogSource
		{
			get => logSource;
			set => logSource = value;
		}

		protected void Page_Load(object sender, EventArgs e)
		{
		}

		protected void Page_Init(object sender, EventArgs e)
		{
			// On postback the lists are not rebuilt here; the change handlers below refill the
			// dependent lists instead.
			if (!IsPostBack)
			{
				// The order matters because each later list is fetched using the SelectedValue of
				// the lists bound before it. On first load those selections are the leading
				// "<All>" entries, whose value is the empty string.
				BindSources();
				BindSourceTasks();
				BindSourceTaskItems();
			}
		}

		private void BindSources()
		{
            TextInfo tInfo = Thread.CurrentThread.CurrentCulture.TextInfo;
			ddlSourceName.Items.Clear();
			ddlSourceName.Items.Add(new System.Web.UI.WebControls.ListItem("<All>", ""));

			// Only the first table of the returned DataSet is used, and an extra Cleaned column
			// holds the display text for each row.
			System.Data.DataTable dt = ES.Services.AuditLog.GetAuditLogSources().Tables[0];
			dt.Columns.Add("Cleaned", typeof(string));
			// The display text is the shared resource name if one exists, else the raw name,
			// lowercased, with underscores turned into spaces, then title-cased in the current
			// culture. For example, a raw MAIL_BOX with no resource becomes "Mail Box".
			foreach (System.Data.DataRow row in dt.Rows)
				row["Cleaned"] = tInfo.ToTitleCase(GetAuditLogSourceName(row["SourceName"].ToString()).ToLower().Replace("_", " "));

			// Rows are sorted case-insensitively by display text through a sorted copy of the
			// view. Each item's value stays the raw SourceName, which is what gets saved.
			dt.CaseSensitive = false;
			dt.DefaultView.Sort = "Cleaned";
			foreach (System.Data.DataRow row in dt.DefaultView.ToTable().Rows)
				ddlSourceName.Items.Add(new System.Web.UI.WebControls.ListItem(
					row["Cleaned"].ToString(), row["SourceName"].ToString()));
		}

		private void BindSourceTasks()
		{
            TextInfo tInfo = Thread.CurrentThread.CurrentCulture.TextInfo;
            // Tasks are fetched for the currently selected source, so this must run after the
            // source list has been bound.
            string source = ddlSourceName.SelectedValue;

			ddlTaskName.Items.Clear();
			ddlTaskName.Items.Add(new System.Web.UI.WebControls.ListItem("<All>", ""));

			System.Data.DataTable dt = ES.Services.AuditLog.GetAuditLogTasks(source).Tables[0];
			dt.Columns.Add("Cleaned", typeof(string));
			// This is the same cleanup as for sources, except that the resource key combines the
			// source and task names.
			foreach (System.Data.DataRow row in dt.Rows)
				row["Cleaned"] = tInfo.ToTitleCase(GetAuditLogTaskName(source, row["TaskName"].ToString()).ToLower().Replace("_", " "));

			dt.CaseSensitive = false;
			dt.DefaultView.Sort = "Cleaned";
			foreach (System.Data.DataRow row in dt.DefaultView.ToTable().Rows)
				ddlTaskName.Items.Add(new System.Web.UI.WebControls.ListItem(
					row["Cleaned"].ToString(), row["TaskName"].ToString()));
		}

		private void BindSourceTaskItems()
		{
            string source = ddlSourceName.SelectedValue;
			string task = ddlTaskName.SelectedValue;

			ddlItemName.Items.Clear();
			ddlItemName.Items.Add(new System.Web.UI.WebControls.ListItem("<All>", ""));
			// After "<All>", a "<No Value Set>" entry with the value __BLANK is offered and saved
			// like any other item value.
			ddlItemName.Items.Add(new System.Web.UI.WebControls.ListItem("<No Value Set>", "__BLANK"));

			System.Data.DataTable dt = ES.Services.AuditLog.GetAuditLogItems(source, task).Tables[0];
			dt.CaseSensitive = false;
			// Items are sorted by raw name and shown unchanged, with no localization or
			// title-casing.
			dt.DefaultView.Sort = "ItemName";
			foreach (System.Data.DataRow row in dt.DefaultView.ToTable().Rows)
				ddlItemName.Items.Add(new System.Web.UI.WebControls.ListItem(
					row["ItemName"].ToString(), row["ItemName"].ToString()));
		}

		public override void SetParameters(ScheduleTaskParameterInfo[] parameters)
		{
			base.SetParameters(parameters);

			SetParameter(txtNumberOfDays, NumberOfDaysParam);

			// SetParameter fills only the text box; the drop-down is then given the same value as
			// its selection.
			SetParameter(txtSourceName, SourceNameParam);
			ddlSourceName.SelectedValue = txtSourceName.Text;
			
			SetParameter(txtTaskName, TaskNameParam);
			ddlTaskName.SelectedValue = txtTaskName.Text;

			SetParameter(chbInformation, IncludeInformation);
			SetParameter(chbWarning, IncludeWarning);
			SetParameter(chbError, IncludeError);

			SetParameter(txtItemName, ItemNameParam);
			ddlItemName.SelectedValue = txtItemName.Text;
		}

		public override ScheduleTaskParameterInfo[] GetParameters()
		{
			ScheduleTaskParameterInfo param1 = GetParameter(txtNumberOfDays, NumberOfDaysParam);
			// Source, task and item come from the drop-downs. The saved values are therefore the
			// raw names stored as item values, or the empty string when "<All>" is selected.
			ScheduleTaskParameterInfo param2 = GetParameter(ddlSourceName, SourceNameParam);
			ScheduleTaskParameterInfo param3 = GetParameter(ddlTaskName, TaskNameParam);
			ScheduleTaskParameterInfo param4 = GetParameter(chbInformation, IncludeInformation);
			ScheduleTaskParameterInfo param5 = GetParameter(chbWarning, IncludeWarning);
			ScheduleTaskParameterInfo param6 = GetParameter(chbError, IncludeError);
			ScheduleTaskParameterInfo param7 = GetParameter(ddlItemName, ItemNameParam);

			return new[] { param1, param2, param3, param4, param5, param6, param7 };
		}

		/// <summary>
		/// Changing the source refills the tasks and then the items, since the item list depends on
		/// both selections.
		/// </summary>
		protected void ddlSourceName_SelectedIndexChanged(object sender, EventArgs e)
		{
			BindSourceTasks();
			BindSourceTaskItems();
		}

		protected void ddlTaskName_SelectedIndexChanged(object sender, EventArgs e)
		{
			BindSourceTaskItems();
		}

		private string GetAuditLogSourceName(string sourceName)
		{
			string localName = GetSharedLocalizedString("TalleRex", "AuditLogSource." + sourceName);
			// Falls back to the raw source name when the lookup returns null.
			return localName ?? sourceName;
		}

		private string GetAuditLogTaskName(string sourceName, string taskName)
		{
			// For source S and task T the resource key is AuditLogTask.S_T, and the raw task name
			// is used when no string is found.
			string localName = GetSharedLocalizedString("TalleRex", "AuditLogTask." + sourceName + "_" + taskName);
			return localName ?? taskName;
		}

		private string GetSharedLocalizedString(string moduleName, string resourceKey)
		{
			return PortalUtils.GetSharedLocalizedString(moduleName, resourceKey);
		}
	}
}
