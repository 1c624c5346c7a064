namespace TalleRex.Portal.ExchangeServer.UserControls
{
    public partial class StorageVolumeImport
    {
        protected global::TalleRex.Portal.SkinControls.SimpleButton updateModal;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnImport;
        protected global::System.Web.UI.WebControls.HiddenField hdUpdateError;
        protected global::System.Web.UI.WebControls.Localize headerImportVolumes;
        protected global::System.Web.UI.WebControls.Localize locService;
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlStorageService;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator reqService;
        protected global::System.Web.UI.WebControls.GridView gvVolumes;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnModalImport;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnModalCancel;
    }
}
