namespace TalleRex.Portal.SkinControls
{
	public partial class CynedexDataTable
	{
		protected global::System.Web.UI.WebControls.HiddenField CurrentState;
		protected global::System.Web.UI.WebControls.HiddenField CurrentInnerState;
		protected global::System.Web.UI.WebControls.HiddenField CynedexDataTableComand;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl PanelHeader;
		protected global::System.Web.UI.WebControls.Panel FilterColumnPanel;
		protected global::System.Web.UI.WebControls.Panel FilterColumnRightPanel;
		protected global::System.Web.UI.WebControls.Panel ActionsPanel;
		protected global::System.Web.UI.WebControls.TableHeaderRow dataTableHeader;
	}
}
