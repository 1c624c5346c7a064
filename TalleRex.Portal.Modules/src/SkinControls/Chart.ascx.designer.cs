namespace TalleRex.Portal.SkinControls
{
	public partial class Chart
	{
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl chartTitle;
		protected global::System.Web.UI.WebControls.Label lblExternalText;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl chartIsEmpty;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl warningMessage;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl loading;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl divLegend;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl chartLegend;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl divChart;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl chart;
	}
}
