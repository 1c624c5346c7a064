namespace TalleRex.Portal.ExchangeOnline
{
	public partial class ExchangeOnlineMailboxDelegation
	{
		protected EnableAsyncTasksSupport asyncTasks;
		protected global::TalleRex.Portal.UserControls.JQueryLockScreenMessage lockScreenMessage;
		protected global::System.Web.UI.WebControls.Image Image1;
		protected global::System.Web.UI.WebControls.Localize locTitle;
		protected global::System.Web.UI.WebControls.Literal litDisplayName;
		protected global::System.Web.UI.WebControls.Image imgVipUser;
		protected global::System.Web.UI.WebControls.Label litServiceLevel;
		protected global::TalleRex.Portal.ExchangeOnline.UserControls.ExchangeOnlineMailboxTabs tabs;
		protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
		protected global::System.Web.UI.UpdatePanel GeneralUpdatePanel;
		protected CollapsiblePanel secSendAs;
		protected global::System.Web.UI.WebControls.Panel panelSendAsPermission;
		protected global::TalleRex.Portal.ExchangeOnline.UserControls.ExchangeOnlineAccountList SendAsPermission;
		protected CollapsiblePanel secSendOnBehalf;
		protected global::System.Web.UI.WebControls.Panel panelSendOnBehalf;
		protected global::TalleRex.Portal.ExchangeOnline.UserControls.ExchangeOnlineAccountList SendOnBehalf;
		protected CollapsiblePanel secFullAccess;
		protected global::System.Web.UI.WebControls.Panel panelFullAccess;
		protected global::TalleRex.Portal.ExchangeOnline.UserControls.ExchangeOnlineAccountList FullAccess;
		protected CollapsiblePanel secCalendarAccess;
		protected global::System.Web.UI.WebControls.Panel panelCalendarAccess;
		protected global::TalleRex.Portal.ExchangeOnline.UserControls.ExchangeOnlineAccountsListWithPermissions CalendarAccess;
		protected CollapsiblePanel secContactsAccess;
		protected global::System.Web.UI.WebControls.Panel panelContactsAccess;
		protected global::TalleRex.Portal.ExchangeOnline.UserControls.ExchangeOnlineAccountsListWithPermissions ContactsAccess;
		protected ItemButtonPanel buttonPanel;
		protected global::System.Web.UI.WebControls.ValidationSummary ValidationSummary1;
	}
}
