namespace TalleRex.Portal.ExchangeOnline.UserControls {

    public partial class ExchangeOnlineAccountsListWithPermissions {

        protected global::System.Web.UI.UpdatePanel AccountsUpdatePanel;

        protected global::TalleRex.Portal.ExchangeOnline.UserControls.ExchangeOnlineAccountSelector AccountListSelectorField;

        protected global::TalleRex.Portal.SkinControls.SimpleButton btnAdd;

        protected global::System.Web.UI.WebControls.GridView gvAccounts;

        protected global::TalleRex.Portal.SkinControls.SimpleButton btnDelete;
    }
}
