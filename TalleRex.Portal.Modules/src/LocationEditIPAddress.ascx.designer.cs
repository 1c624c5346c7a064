namespace TalleRex.Portal
{
    public partial class LocationEditIPAddress
    {
        protected global::TalleRex.Portal.UserControls.PageTitleControl locationEditExternalIPAddressPageTitle;

        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;

        protected global::System.Web.UI.WebControls.ValidationSummary validatorsSummary;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl ExternalRow;

        protected global::System.Web.UI.WebControls.Localize lblExternalIP;

        protected global::TalleRex.Portal.UserControls.EditIPAddressControl externalIP;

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

        protected global::TalleRex.Portal.SkinControls.SimpleButton btnUpdate;

        protected global::TalleRex.Portal.SkinControls.SimpleButton btnCancel;
    }
}
