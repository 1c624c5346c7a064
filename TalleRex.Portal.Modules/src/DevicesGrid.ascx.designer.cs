namespace TalleRex.Portal
{
    public partial class DevicesGrid
    {
        protected global::TalleRex.Portal.EnableAsyncTasksSupport asyncTasks;

        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;

        protected global::TalleRex.Portal.SkinControls.CynedexDataTable DevicesGridDataTable;

        protected global::System.Web.UI.WebControls.Localize locTitle;

        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList FilterColumn;

        protected global::TalleRex.Portal.SkinControls.SimpleButton btnMissingUpdatesReport;

        protected global::TalleRex.Portal.ExchangeServer.UserControls.DownloadAgentLink hypDownloadAgent;

        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList DeviceStatus;

        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlGridCustomers;

        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkOnlineOnly;

        protected global::TalleRex.Portal.ExchangeServer.UserControls.LocationSelector OrganizationLocationId;

        protected global::System.Web.UI.HtmlControls.HtmlIframe iframeScreenConnect;

        protected global::System.Web.UI.WebControls.HiddenField hdnDeviceId;

        protected global::System.Web.UI.WebControls.TextBox txtFriendlyName;

        protected global::TalleRex.Portal.SkinControls.SimpleButton btnSetFriendlyName;
    }
}
