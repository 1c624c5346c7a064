namespace TalleRex.Portal
{
    public partial class InviteUser
    {
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnInvite;

        protected global::TalleRex.Portal.SkinControls.SimpleButton bntReject;

        protected global::System.Web.UI.WebControls.TextBox txtRejectionReason;

        protected global::System.Web.UI.WebControls.CustomValidator valRejectReason;
    }
}
