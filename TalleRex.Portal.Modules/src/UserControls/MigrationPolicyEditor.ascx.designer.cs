namespace TalleRex.Portal.UserControls
{
    public partial class MigrationPolicyEditor
    {
        protected global::System.Web.UI.UpdatePanel OrgIdPolicyPanel;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox enablePolicyCheckBox;
    }
}
