namespace TalleRex.Portal.ExchangeOnline.UserControls
{

    public partial class EoTransportRuleManageProperties
    {

        protected global::System.Web.UI.UpdatePanel PropertiesUpdatePanel;

        protected global::System.Web.UI.WebControls.Label lblProperties;

        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlProperties;

        protected global::System.Web.UI.HtmlControls.HtmlTableRow customPropertyRow;

        protected global::System.Web.UI.WebControls.Label lblCustomProperty;

        protected global::System.Web.UI.WebControls.TextBox txtCustomProperty;

        protected global::System.Web.UI.WebControls.Label lblPropertyValue;

        protected global::System.Web.UI.WebControls.TextBox txtPropertyValue;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator valPropertyValue;

        protected global::TalleRex.Portal.SkinControls.SimpleButton btnAdd;

        protected global::System.Web.UI.WebControls.Panel panelProperties;

        protected global::System.Web.UI.WebControls.GridView gvProperties;

        protected global::TalleRex.Portal.SkinControls.SimpleButton btnDelete;
    }
}
