namespace TalleRex.Portal.ExchangeOnline.UserControls
{
    public partial class ExchangeOnlineToggle
    {
        protected global::System.Web.UI.WebControls.Panel MainPanel;

        protected global::System.Web.UI.WebControls.Label lblOptionLabelText;

        protected global::System.Web.UI.WebControls.LinkButton lnkChangeState;
    }
}
