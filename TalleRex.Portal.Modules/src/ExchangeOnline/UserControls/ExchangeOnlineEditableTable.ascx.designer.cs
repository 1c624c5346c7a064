namespace TalleRex.Portal.ExchangeOnline.UserControls
{
    public partial class ExchangeOnlineEditableTable
    {
        protected global::System.Web.UI.WebControls.Panel MainPanel;

        protected global::System.Web.UI.WebControls.Label HeadText;

        protected global::System.Web.UI.WebControls.TextBox AddEmailTextBox;

        protected global::System.Web.UI.WebControls.Button AddEmailButton;

        protected global::System.Web.UI.WebControls.Repeater Rep;
    }
}
