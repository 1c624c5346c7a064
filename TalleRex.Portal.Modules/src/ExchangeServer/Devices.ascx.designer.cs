namespace TalleRex.Portal.ExchangeServer
{
    public partial class Devices
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected global::System.Web.UI.WebControls.HiddenField itemIdOfOrg;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected global::TalleRex.Portal.SkinControls.CynedexDataTable DevicesDataTable;
        protected global::System.Web.UI.WebControls.Localize locTitle;
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList FilterColumn;
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList DownloadReports;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnShowKey;
        protected global::TalleRex.Portal.ExchangeServer.UserControls.DownloadAgentLink hypDownloadAgent;
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList DeviceStatus;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkOnlineOnly;
        protected global::TalleRex.Portal.ExchangeServer.UserControls.DevicePropertiesSelector DevicePropertyValue;
        protected global::TalleRex.Portal.ExchangeServer.UserControls.LocationSelector OrganizationLocationId;
        protected global::System.Web.UI.UpdatePanel tblActions;
        protected global::System.Web.UI.WebControls.Localize headerKey;
        protected global::System.Web.UI.WebControls.Label lblDomain;
        protected global::System.Web.UI.WebControls.TextBox txtDomain;
        protected global::System.Web.UI.WebControls.Label lblKey;
        protected global::System.Web.UI.WebControls.TextBox txtKey;
        protected global::System.Web.UI.WebControls.Label lblExpiresPrefix;
        protected global::System.Web.UI.WebControls.Label lblExpires;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnRenewKey;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnShowKeyOk;
        protected global::System.Web.UI.HtmlControls.HtmlIframe iframeScreenConnect;
        protected global::System.Web.UI.WebControls.HiddenField hdnDeviceId;
        protected global::System.Web.UI.WebControls.TextBox txtFriendlyName;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnSetFriendlyName;
        protected global::System.Web.UI.WebControls.Label lblExcludeDeviceStorage;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chbExcludeDeviceStorage;
        protected global::System.Web.UI.WebControls.Label lblDeviceLocation;
        protected global::TalleRex.Portal.ExchangeServer.UserControls.LocationSelector DeviceLocationId;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnDownloadReport;
    }
}
