namespace TalleRex.Portal.Azure
{
    public partial class AipPolicyEditor
    {
        protected global::System.Web.UI.UpdatePanel AipPropertiesPanel;
        protected global::System.Web.UI.WebControls.Localize lblAipFolder;
        protected global::System.Web.UI.WebControls.TextBox txtAipFolder;
        protected global::System.Web.UI.WebControls.Localize locLabel1;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkUseLabel1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divLabel1;
        protected global::System.Web.UI.WebControls.TextBox txtLabelId1;
        protected global::System.Web.UI.WebControls.TextBox txtLabelName1;
        protected global::System.Web.UI.WebControls.Localize locLabel2;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkUseLabel2;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divLabel2;
        protected global::System.Web.UI.WebControls.TextBox txtLabelId2;
        protected global::System.Web.UI.WebControls.TextBox txtLabelName2;
        protected global::System.Web.UI.WebControls.Localize locLabel3;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkUseLabel3;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divLabel3;
        protected global::System.Web.UI.WebControls.TextBox txtLabelId3;
        protected global::System.Web.UI.WebControls.TextBox txtLabelName3;
        protected global::System.Web.UI.WebControls.Label locMsolService;
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlMsolServices;
    }
}
