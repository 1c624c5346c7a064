namespace TalleRex.Portal.ExchangeOnline
{
	public partial class ExchangeOnlineStorageUsageBreakdown
	{
		protected System.Web.UI.WebControls.Image Image1;
		protected System.Web.UI.WebControls.Localize locTitle;
		protected TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
		protected CollapsiblePanel secMailboxesReport;
		protected System.Web.UI.WebControls.Panel MailboxesReport;
		protected System.Web.UI.WebControls.GridView gvMailboxes;
		protected System.Web.UI.WebControls.Localize locTotalMailboxes;
		protected System.Web.UI.WebControls.Label lblTotalMailboxes;
		protected System.Web.UI.WebControls.Localize locTotalMailboxItems;
		protected System.Web.UI.WebControls.Label lblTotalMailboxItems;
		protected System.Web.UI.WebControls.Localize locTotalMailboxesSize;
		protected System.Web.UI.WebControls.Label lblTotalMailboxSize;
		protected System.Web.UI.WebControls.Localize locTotalLitigationMailboxesSize;
		protected System.Web.UI.WebControls.Label lblTotalLitigationMailboxSize;
		protected System.Web.UI.WebControls.Localize locTotalArchivingMailboxesSize;
		protected System.Web.UI.WebControls.Label lblTotalArchivingMailboxSize;
		protected System.Web.UI.WebControls.Localize Localize1;
		protected System.Web.UI.WebControls.Label lblAverageMailboxSize;
	}
}
