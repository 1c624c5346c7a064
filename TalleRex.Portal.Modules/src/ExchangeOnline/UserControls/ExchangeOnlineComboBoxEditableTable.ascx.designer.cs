namespace TalleRex.Portal.ExchangeOnline.UserControls
{
    public partial class ExchangeOnlineComboBoxEditableTable
    {
        protected global::System.Web.UI.WebControls.Panel MainPanel;

        protected global::TalleRex.Portal.ExchangeOnline.UserControls.ExchangeOnlineModelComboBox ComboBox;

        protected global::TalleRex.Portal.SkinControls.SimpleButton AddEmailButton;

        protected global::System.Web.UI.WebControls.Repeater Rep;
    }
}
