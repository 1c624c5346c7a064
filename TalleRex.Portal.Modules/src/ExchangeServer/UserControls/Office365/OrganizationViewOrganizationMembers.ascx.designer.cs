namespace TalleRex.Portal.ExchangeServer.UserControls.Office365
{
    public partial class O365GroupsImport
    {
        protected global::TalleRex.Portal.SkinControls.SimpleButton updateModal;

        protected global::TalleRex.Portal.SkinControls.SimpleButton btImportFromAAD;

        protected global::System.Web.UI.WebControls.Localize headerImportO365Groups;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl locationPanel;

        protected global::System.Web.UI.WebControls.Localize locLocation;

        protected LocationSelector locationSelector;

        protected global::System.Web.UI.WebControls.GridView gvO365GroupsImport;

        protected global::TalleRex.Portal.SkinControls.SimpleButton btnModalImportGroups;

        protected global::TalleRex.Portal.SkinControls.SimpleButton btnModalCancel;
    }
}
