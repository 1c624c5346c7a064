namespace TalleRex.Portal.DomainRegistrar
{
    public partial class Domains_Add
    {
        protected TalleRex.Portal.UserControls.SimpleMessageBox messageBox;

        protected EnableAsyncTasksSupport asyncTasks;

        protected TalleRex.Portal.Ecommerce.UserControls.ShoppingCartIcon ShoppingCartIcon;

        protected System.Web.UI.HtmlControls.HtmlGenericControl rowDomain;

        protected System.Web.UI.WebControls.Label lblDomain;

        protected System.Web.UI.WebControls.TextBox txtDomain;

        protected TalleRex.Portal.SkinControls.BootstrapDropDownList ddlTopLevelDomain;

        protected System.Web.UI.WebControls.RequiredFieldValidator valRequiredTopLevelDomain;

        protected System.Web.UI.WebControls.RequiredFieldValidator valRequiredDomain;

        protected System.Web.UI.HtmlControls.HtmlGenericControl rowExistingDomain;

        protected System.Web.UI.WebControls.Label lblExistingDomain;

        protected System.Web.UI.WebControls.Label lblExistingDomainValue;

        protected System.Web.UI.HtmlControls.HtmlGenericControl rowAuthCode;

        protected System.Web.UI.WebControls.Label lblAuthCode;

        protected System.Web.UI.WebControls.TextBox txtAuthCode;

        protected System.Web.UI.WebControls.RequiredFieldValidator valRequiredAuthCode;

        protected System.Web.UI.HtmlControls.HtmlGenericControl Div1;

        protected TalleRex.Portal.SkinControls.SimpleButton btnCheck;

        protected System.Web.UI.HtmlControls.HtmlGenericControl divAavailable;

        protected System.Web.UI.HtmlControls.HtmlGenericControl spanDomainName;

        protected System.Web.UI.HtmlControls.HtmlGenericControl spanPrice;

        protected System.Web.UI.WebControls.CheckBox chkPrivate;

        protected TalleRex.Portal.SkinControls.SimpleButton btnAddToCart;

        protected System.Web.UI.HtmlControls.HtmlGenericControl divSuggestions;

        protected System.Web.UI.WebControls.Repeater repeaterSuggestions;

        protected TalleRex.Portal.SkinControls.SimpleButton btnGoToCart;

        protected TalleRex.Portal.SkinControls.SimpleButton btnCancel;
    }
}
