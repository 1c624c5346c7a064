namespace TalleRex.Portal.ExchangeOnline.UserControls
{
    public partial class ExchangeOnlineModelFieldBox
    {
        protected global::System.Web.UI.WebControls.Panel MainPanel;

        protected global::System.Web.UI.WebControls.Label ModelLabelText;

        protected global::System.Web.UI.WebControls.TextBox ModelText;
    }
}
