namespace TalleRex.Portal
{
    public partial class PeerRolesEdit
    {
        protected global::System.Web.UI.WebControls.Panel pnlEdit;
        protected global::System.Web.UI.WebControls.Panel pnlPeerRoles;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl tblPeerRoles;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl rowName;
        protected global::System.Web.UI.WebControls.Label lblName;
        protected global::System.Web.UI.WebControls.TextBox txtName;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator nameValidator;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl rowInheritence;
        protected global::System.Web.UI.WebControls.Label lblInheritence;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkInheritence;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl rowModules;
        protected global::TalleRex.Portal.UserControls.PeerRoleModules peerRoleModules;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnUpdate;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnCancel;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnDelete;
    }
}
