namespace TalleRex.Portal.VPS2016
{
    public partial class VmGrid
    {
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;

        protected global::TalleRex.Portal.SkinControls.CynedexDataTable Table;

        protected global::System.Web.UI.WebControls.Localize Localize1;

        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList FilterColumn;

        protected global::TalleRex.Portal.SkinControls.SimpleButton btnCreate;

        protected global::TalleRex.Portal.SkinControls.SimpleButton btnImport;

        protected global::TalleRex.Portal.SkinControls.SimpleButton btnReplicaStates;

        protected global::System.Web.UI.WebControls.HiddenField Mid;

        protected global::System.Web.UI.WebControls.HiddenField ReplicationVisibility;

        protected global::TalleRex.Portal.VPS2016.UserControls.VmActions actions;
    }
}
