namespace TalleRex.Portal.ExchangeServer
{
    public partial class ExchangeJournalSettings
    {
        protected System.Web.UI.WebControls.Image Image1;
        protected System.Web.UI.WebControls.Localize locTitle;
        protected System.Web.UI.WebControls.Literal litDisplayName;
        protected TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected System.Web.UI.WebControls.Label lblAddSmtp;
        protected System.Web.UI.WebControls.Localize locSmtp;
        protected System.Web.UI.WebControls.TextBox smartHost;
        protected TalleRex.Portal.SkinControls.SimpleButton btnAddSmtp;
        protected System.Web.UI.WebControls.RequiredFieldValidator valRequireSmartHost;
        protected System.Web.UI.WebControls.Localize locMaxMessageSize;
        protected System.Web.UI.WebControls.TextBox txtMaxMessageSize;
        protected TalleRex.Portal.SkinControls.SimpleCheckBox chkMaxMessageSizeUnlimited;
        protected CollapsiblePanel secExistingAddresses;
        protected System.Web.UI.WebControls.Panel ExistingAddresses;
        protected System.Web.UI.WebControls.GridView gvEmails;
        protected System.Web.UI.WebControls.Localize locTotal;
        protected System.Web.UI.WebControls.Label lblTotal;
        protected TalleRex.Portal.SkinControls.SimpleButton btnDeleteAddresses;
        protected ItemButtonPanel buttonPanel;
    }
}
