namespace TalleRex.Portal.ExchangeOnline.UserControls
{
    public partial class EoRetentionPolicyEdit
    {
        protected global::System.Web.UI.WebControls.HiddenField hdnId;

        protected CollapsiblePanel secRetentionPlan;

        protected global::System.Web.UI.WebControls.Panel RetentionPolicyPanel;

        protected global::System.Web.UI.WebControls.Label lblRetentionPolicyName;

        protected global::System.Web.UI.WebControls.TextBox txtRetentionPolicyName;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequireRetentionPlan;

        protected CollapsiblePanel secRetentionPolicyTags;

        protected global::System.Web.UI.WebControls.Panel RetentionPolicyTags;

        protected global::System.Web.UI.UpdatePanel GeneralUpdatePanel;

        protected global::System.Web.UI.WebControls.GridView gvTags;

        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddTags;

        protected global::TalleRex.Portal.SkinControls.SimpleButton bntAddTag;
    }
}
