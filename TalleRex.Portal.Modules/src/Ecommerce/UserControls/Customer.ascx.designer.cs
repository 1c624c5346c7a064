namespace TalleRex.Portal.Ecommerce.UserControls
{
    public partial class Customer
    {
        protected global::System.Web.UI.WebControls.CheckBox chkEnabled;
        protected global::System.Web.UI.WebControls.Panel pnlCustomer;
        protected global::System.Web.UI.WebControls.CheckBox chkAttachExisting;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divAttachExisting;
        protected global::System.Web.UI.WebControls.Label lblExistingId;
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlExistingId;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequierdExistingId;
        protected global::System.Web.UI.HtmlControls.HtmlTable tblDetails;
        protected global::System.Web.UI.WebControls.Label lblEmail;
        protected global::System.Web.UI.WebControls.TextBox txtEmail;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequiredEmail;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator valRegexEmail;
        protected global::System.Web.UI.WebControls.Label lblDescription;
        protected global::System.Web.UI.WebControls.TextBox txtDescription;
    }
}
