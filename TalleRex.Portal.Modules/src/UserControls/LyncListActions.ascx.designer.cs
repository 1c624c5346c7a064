namespace TalleRex.Portal.UserControls
{
    public partial class LyncListActions
    {
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlUserActions;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnApply;
        protected global::System.Web.UI.UpdatePanel tblActions;
        protected global::System.Web.UI.WebControls.Panel DeleteLyncUsersPanel;
        protected global::System.Web.UI.WebControls.Localize headerDelete;
        protected global::System.Web.UI.WebControls.Localize bodyDelete;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnDeleteOk;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnDeleteCancel;
    }
}
