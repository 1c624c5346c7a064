namespace TalleRex.Portal.ExchangeServer.UserControls
{
    public partial class BelnetiaImport
    {
        protected global::TalleRex.Portal.SkinControls.SimpleButton updateModal;

        protected global::TalleRex.Portal.SkinControls.SimpleButton btnImport;

        protected global::System.Web.UI.WebControls.HiddenField hdUpdateError;

        protected global::System.Web.UI.WebControls.Localize headerImport;

        protected global::System.Web.UI.WebControls.GridView gvImport;

        protected global::TalleRex.Portal.SkinControls.SimpleButton btnModalImport;

        protected global::TalleRex.Portal.SkinControls.SimpleButton btnModalCancel;
    }
}
