namespace TalleRex.Portal.ExchangeServer.UserControls
{
	public partial class BackupReportEvent_Job
	{
		protected global::System.Web.UI.WebControls.TextBox txtJobName;
		protected global::System.Web.UI.WebControls.TextBox txtCreationTime;
		protected global::System.Web.UI.WebControls.TextBox txtEndTime;
		protected global::System.Web.UI.WebControls.TextBox txtResult;
		protected global::System.Web.UI.WebControls.TextBox txtProgress;
		protected global::System.Web.UI.WebControls.TextBox txtReason;
		protected global::System.Web.UI.WebControls.TextBox txtFilePath;
		protected global::System.Web.UI.WebControls.TextBox txtDataSize;
		protected global::System.Web.UI.WebControls.TextBox txtBackupSize;
		protected global::System.Web.UI.WebControls.TextBox txtDedupRatio;
		protected global::System.Web.UI.WebControls.TextBox txtCompressRatio;
		protected global::System.Web.UI.WebControls.TextBox txtBackupCreationTime;
		protected global::TalleRex.Portal.SkinControls.CynedexDataTable tableRestorePoints;
		protected global::System.Web.UI.WebControls.Localize Localize1;
	}
}
