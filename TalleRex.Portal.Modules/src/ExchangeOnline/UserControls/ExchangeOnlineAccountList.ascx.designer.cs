namespace TalleRex.Portal.ExchangeOnline.UserControls
{
    public partial class ExchangeOnlineAccountList
    {
        protected global::System.Web.UI.UpdatePanel AccountsUpdatePanel;

        protected ExchangeOnlineAccountSelector accounts;

        protected global::TalleRex.Portal.SkinControls.SimpleButton btnAdd;

        protected global::System.Web.UI.WebControls.Panel accountsGridPanel;

        protected global::System.Web.UI.WebControls.GridView gvAccounts;

        protected global::TalleRex.Portal.SkinControls.SimpleButton btnDelete;
    }
}
