namespace TalleRex.Portal.ExchangeServer.UserControls.Office365
{
    public partial class O365UsersImport
    {
        protected global::TalleRex.Portal.SkinControls.SimpleButton updateModal;

        protected global::TalleRex.Portal.SkinControls.SimpleButton btImportFromAAD;

        protected global::TalleRex.Portal.SkinControls.SimpleButton btCancelImportFromAADPending;

        protected global::System.Web.UI.WebControls.HiddenField hdUpdateError;

        protected global::System.Web.UI.WebControls.Localize headerImportO365Users;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl locationPanel;

        protected global::System.Web.UI.WebControls.Localize locLocation;

        protected LocationSelector locationSelector;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl ServiceLevelo365Row;

        protected global::System.Web.UI.WebControls.Localize locServiceLevel;

        protected ServiceLevelSelector serviceLevelSelector;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator reqServiceLevels;

        protected global::System.Web.UI.WebControls.GridView gvO365UsersImport;

        protected global::TalleRex.Portal.SkinControls.SimpleButton btnModalImportUsers;

        protected global::TalleRex.Portal.SkinControls.SimpleButton btnModalCancel;
    }
}
