namespace TalleRex.Portal
{
    public partial class ChocoSources
    {
        protected global::System.Web.UI.UpdatePanel messageBoxPanel;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected global::TalleRex.Portal.SkinControls.CynedexDataTable TableChocoSources;
        protected global::System.Web.UI.WebControls.Localize Localize1;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnAddChocoSource;
    }
}
