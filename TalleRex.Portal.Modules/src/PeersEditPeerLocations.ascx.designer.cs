namespace TalleRex.Portal
{
    public partial class PeersEditPeerLocations
    {
        protected global::System.Web.UI.WebControls.BulletedList blLog;
        protected global::System.Web.UI.WebControls.Panel pnlEdit;
        protected global::TalleRex.Portal.UserControls.PeerEditTabs tabs;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkAllLocations;
        protected global::System.Web.UI.WebControls.Label lblAddLocation;
        protected global::System.Web.UI.HtmlControls.HtmlTable pnlAdd;
        protected global::System.Web.UI.WebControls.Localize lblLocation;
        protected global::System.Web.UI.WebControls.HiddenField hdnLocations;
        protected global::System.Web.UI.WebControls.Localize locTotal;
        protected global::System.Web.UI.WebControls.Label lblTotal;
        protected global::TalleRex.Portal.ItemButtonPanel buttonPanel;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnDelete;
    }
}
