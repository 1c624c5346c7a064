namespace TalleRex.Portal.ExchangeServer.AllLocations
{
    public partial class AllLocationsIPAddressesAddNew
    {
        protected global::TalleRex.Portal.UserControls.PageTitleControl locationAddExternalIPAddressPageTitle;

        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;

        protected global::System.Web.UI.WebControls.ValidationSummary validatorsSummary;

        protected global::System.Web.UI.WebControls.CustomValidator consistentAddresses;

        protected global::System.Web.UI.WebControls.Localize lblLocation;

        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlLocation;

        protected global::System.Web.UI.WebControls.CompareValidator valCompareLocation;

        protected global::System.Web.UI.WebControls.Localize lblExternalIP;

        protected global::TalleRex.Portal.UserControls.EditIPAddressControl startIP;

        protected global::System.Web.UI.WebControls.Localize locTo;

        protected global::TalleRex.Portal.UserControls.EditIPAddressControl endIP;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl InternalAddressRow;

        protected global::System.Web.UI.WebControls.Localize lblInternalIP;

        protected global::TalleRex.Portal.UserControls.EditIPAddressControl internalIP;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl SubnetRow;

        protected global::System.Web.UI.WebControls.Localize locSubnetMask;

        protected global::TalleRex.Portal.UserControls.EditIPAddressControl subnetMask;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl GatewayRow;

        protected global::System.Web.UI.WebControls.Localize locDefaultGateway;

        protected global::TalleRex.Portal.UserControls.EditIPAddressControl defaultGateway;

        protected global::System.Web.UI.WebControls.Localize lblComments;

        protected global::System.Web.UI.WebControls.TextBox txtComments;

        protected global::TalleRex.Portal.SkinControls.SimpleButton btnAdd;

        protected global::TalleRex.Portal.SkinControls.SimpleButton btnCancel;
    }
}
