namespace TalleRex.Portal.ExchangeServer
{
    public partial class DevicesRemoteUsers
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected global::System.Web.UI.WebControls.Image Image1;
        protected global::System.Web.UI.WebControls.Localize locTitle;
        protected global::System.Web.UI.WebControls.Localize locSyncDirection;
        protected global::System.Web.UI.WebControls.HyperLink lnkSyncDirection;
        protected global::System.Web.UI.WebControls.Label lblEmptyDevices;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divTabs;
        protected global::System.Web.UI.WebControls.Repeater deviceTabsRepeater;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divTabContent;
        protected global::TalleRex.Portal.ExchangeServer.UserControls.RemoteAdImport RemoteImport;
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlDeviceCommands;
        protected global::System.Web.UI.WebControls.Button btnApply;
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlItemsPerPage;
        protected SearchBox searchBox;
        protected global::System.Web.UI.WebControls.GridView gvRemoteUsers;
        protected global::System.Web.UI.WebControls.ObjectDataSource odsRemoteUsers;
        protected global::System.Web.UI.WebControls.Button btnSave;
        protected global::System.Web.UI.WebControls.HiddenField hdnShowCreateNewModel;
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlDomains;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl rowServiceLevel;
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlServiceLevels;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator reqServiceLevels;
        protected global::System.Web.UI.WebControls.Button btnAddNew;
    }
}
