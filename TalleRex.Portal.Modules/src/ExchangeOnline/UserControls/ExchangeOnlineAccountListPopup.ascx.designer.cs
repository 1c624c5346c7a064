namespace TalleRex.Portal.ExchangeOnline.UserControls
{
    public partial class ExchangeOnlineAccountListPopup
    {
        protected global::System.Web.UI.WebControls.Panel AddAccountsPanel;

        protected global::System.Web.UI.WebControls.Localize headerAddAccounts;

        protected global::System.Web.UI.UpdatePanel AddAccountsUpdatePanel;

        protected global::System.Web.UI.WebControls.Panel SearchPanel;

        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlSearchColumn;

        protected global::System.Web.UI.WebControls.TextBox txtSearchValue;

        protected global::System.Web.UI.WebControls.ImageButton cmdSearch;

        protected global::System.Web.UI.WebControls.GridView gvPopupAccounts;

        protected global::System.Web.UI.WebControls.Button btnAddSelected;

        protected global::System.Web.UI.WebControls.Button btnCancelAdd;

        protected global::System.Web.UI.WebControls.Button btnAddAccountsFake;

        protected global::AjaxControlToolkit.ModalPopupExtender AddAccountsModal;
    }
}
