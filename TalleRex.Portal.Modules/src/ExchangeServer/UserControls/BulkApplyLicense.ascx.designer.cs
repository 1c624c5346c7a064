namespace TalleRex.Portal.ExchangeServer.UserControls
{
    public partial class BulkApplyLicense
    {
        protected global::System.Web.UI.WebControls.Panel SelectLicensePanel;

        protected global::System.Web.UI.WebControls.Localize headerMessage;

        protected global::System.Web.UI.WebControls.Label lblNewLicense;

        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddNewLicense;

        protected global::System.Web.UI.WebControls.Button btnAssign;

        protected global::System.Web.UI.WebControls.Button btnCancelNewLicense;

        protected global::System.Web.UI.WebControls.Button btnSelectLicenseFake;

        protected global::AjaxControlToolkit.ModalPopupExtender NewLicenseModal;

        protected global::System.Web.UI.WebControls.Panel AssignResultsPanel;

        protected global::System.Web.UI.WebControls.Localize headerAssignResults;

        protected global::System.Web.UI.WebControls.Literal litSelectedLicense;

        protected global::System.Web.UI.WebControls.GridView gvAssignResults;

        protected global::System.Web.UI.WebControls.Button btnCancelAssignResults;

        protected global::System.Web.UI.WebControls.Button btnAssignResultsFake;

        protected global::AjaxControlToolkit.ModalPopupExtender AssignResultsModal;
    }
}
