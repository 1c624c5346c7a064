namespace TalleRex.Portal
{
    public partial class DistributionListActions
    {
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlUserActions;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnApply;
        protected global::System.Web.UI.UpdatePanel tblActions;
        protected global::System.Web.UI.WebControls.Panel JournalingPanel;
        protected global::System.Web.UI.WebControls.Localize headerJournaling;
        protected global::System.Web.UI.UpdatePanel GeneralUpdatePanel;
        protected global::TalleRex.Portal.ExchangeServer.UserControls.JournalingSelect wspJournalingSelect;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnJournalingOk;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnJournalingCancel;
        protected global::System.Web.UI.WebControls.Panel LocationPanel;
        protected global::System.Web.UI.WebControls.Localize headerLocationLabel;
        protected global::System.Web.UI.WebControls.Literal litLocation;
        protected global::TalleRex.Portal.ExchangeServer.UserControls.LocationSelector locationSelector;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnLocationOk;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnLocationCancel;
    }
}
