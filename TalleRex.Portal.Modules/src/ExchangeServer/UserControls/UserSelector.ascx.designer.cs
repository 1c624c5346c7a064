namespace TalleRex.Portal.ExchangeServer.UserControls
{
    public partial class UserSelectorField
    {
        protected global::System.Web.UI.UpdatePanel MainUpdatePanel;
        protected global::System.Web.UI.WebControls.ListBox ddlUsers;
    }
}
