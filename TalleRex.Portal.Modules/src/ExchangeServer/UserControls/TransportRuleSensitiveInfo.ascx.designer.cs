namespace TalleRex.Portal.ExchangeServer.UserControls
{
    public partial class TransportRuleSensitiveInfo
    {
        protected global::System.Web.UI.UpdatePanel SIParameterUpdatePanel;
        protected global::System.Web.UI.WebControls.Label lblDataClassification;
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlDataClassification;
        protected global::System.Web.UI.WebControls.Label lblMinCount;
        protected global::System.Web.UI.WebControls.TextBox txtMinCount;
        protected global::System.Web.UI.WebControls.RangeValidator valMinCount;
        protected global::System.Web.UI.WebControls.Label lblMaxCount;
        protected global::System.Web.UI.WebControls.TextBox txtMaxCount;
        protected global::System.Web.UI.WebControls.RangeValidator ravMaxCount;
        protected global::System.Web.UI.WebControls.Label lblMinConfidence;
        protected global::System.Web.UI.WebControls.TextBox txtMinConfidence;
        protected global::System.Web.UI.WebControls.RangeValidator ravMinConfidence;
        protected global::System.Web.UI.WebControls.Label lblMaxConfidence;
        protected global::System.Web.UI.WebControls.TextBox txtMaxConfidence;
        protected global::System.Web.UI.WebControls.RangeValidator ravMaxConfidence;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnAdd;
        protected global::System.Web.UI.WebControls.Panel panelSensitiveInfoParameters;
        protected global::System.Web.UI.WebControls.GridView gvSensitiveInfoParameters;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnDelete;
    }
}
