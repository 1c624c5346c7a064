namespace TalleRex.Portal.Documentation
{
    public partial class AccessItemsEditor
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl pnlTagSelector;
        protected global::TalleRex.Portal.Documentation.Tags.TagSelector peerWithAccess;
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlPeriod;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl pnlButtons;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnAdd;
        protected global::TalleRex.Portal.SkinControls.SimpleButton bntDeleteSelected;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnUpdateSelected;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell cellSelectAll;
        protected global::System.Web.UI.WebControls.CheckBox chkSelectAll;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell cellActions;
        protected global::System.Web.UI.WebControls.ListView lvItems;
    }
}
