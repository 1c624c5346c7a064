namespace TalleRex.Portal.ExchangeOnline.UserControls
{
    public partial class ExchangeOnlineModelComboBox
    {
        protected global::System.Web.UI.WebControls.Panel MainPanel;

        protected global::System.Web.UI.WebControls.Label ModelLabelText;

        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ModelList;
    }
}
