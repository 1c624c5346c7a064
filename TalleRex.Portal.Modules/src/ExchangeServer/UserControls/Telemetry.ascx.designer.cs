namespace TalleRex.Portal.ExchangeServer.UserControls
{
	public partial class Telemetry
	{
		protected global::System.Web.UI.UpdatePanel updatePanelTelemetry;

		protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;

		protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlTelemetryPeriod;

		protected global::System.Web.UI.WebControls.Label lblEmpty;

		protected global::System.Web.UI.HtmlControls.HtmlGenericControl divCpu;

		protected global::System.Web.UI.HtmlControls.HtmlGenericControl divMemory;

		protected global::System.Web.UI.HtmlControls.HtmlGenericControl divPagingFile;

		protected global::System.Web.UI.HtmlControls.HtmlGenericControl divDrives;

		protected global::System.Web.UI.HtmlControls.HtmlGenericControl divNetwork;

		protected global::System.Web.UI.HtmlControls.HtmlGenericControl divLocation;

		protected GeoLocationViewer location;
	}
}
