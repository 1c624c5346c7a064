namespace TalleRex.Portal
{
    public partial class PeerRoles
    {
        protected global::System.Web.UI.WebControls.HiddenField YesSelectedID;
        protected global::System.Web.UI.WebControls.HiddenField NonSelectedID;
        protected global::TalleRex.Portal.SkinControls.CynedexDataTable TablePeerRoles;
        protected global::System.Web.UI.WebControls.Localize Localize1;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnAddItem;
        protected global::System.Web.UI.WebControls.Button btnSetInheritance;
    }
}
