namespace TalleRex.Portal.ExchangeOnline
{
    public partial class EoRetentionPolicyTags
    {
        protected global::System.Web.UI.WebControls.HiddenField scroll;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected global::TalleRex.Portal.SkinControls.CynedexDataTable Table;
        protected global::System.Web.UI.WebControls.Localize Localize1;
        protected global::TalleRex.Portal.ExchangeOnline.UserControls.EoRetentionPolicyTagEdit editTag;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnAddPolicy;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnUpdatePolicy;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnCancelPolicy;
    }
}
