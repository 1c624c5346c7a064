namespace TalleRex.Portal.ExchangeOnline.UserControls
{
    public partial class ExchangeOnlineAccountListPopupSingl
    {
        protected global::System.Web.UI.WebControls.Panel AddAccountsPanel;

        protected global::System.Web.UI.WebControls.Label PopupHeader;

        protected global::System.Web.UI.UpdatePanel AddAccountsUpdatePanel;

        protected global::System.Web.UI.WebControls.Panel SearchPanel;

        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlSearchColumn;

        protected global::System.Web.UI.WebControls.TextBox txtSearchValue;

        protected global::System.Web.UI.WebControls.ImageButton cmdSearch;

        protected global::System.Web.UI.WebControls.GridView gvPopupAccounts;

        protected global::TalleRex.Portal.SkinControls.SimpleButton btnCancelAdd;

        protected global::TalleRex.Portal.SkinControls.SimpleButton btnAddAccountsFake;

        protected global::AjaxControlToolkit.ModalPopupExtender AddAccountsModal;
    }
}
