namespace TalleRex.Portal.Azure
{
    public partial class AuthorizePolicyEditor
    {
        protected global::System.Web.UI.UpdatePanel AzureAuthorizePropertiesPanel;
        protected global::System.Web.UI.WebControls.Label lblTenantId;
        protected global::System.Web.UI.WebControls.TextBox txtTenantId;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator reqAppClientId;
        protected global::System.Web.UI.WebControls.Label lblAppClientId;
        protected global::System.Web.UI.WebControls.TextBox txtAppClientId;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator reqTenantId;
        protected global::System.Web.UI.WebControls.Label lblApplicationClientSecret;
        protected global::System.Web.UI.WebControls.TextBox txtAppClientSecret;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator reqAppClientSecret;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkAppClientSecretUseExisting;
        protected global::System.Web.UI.WebControls.Label lblApplicationDisplayName;
        protected global::System.Web.UI.WebControls.TextBox txtApplicationDisplayName;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        protected global::System.Web.UI.WebControls.Label lblReplyUrl;
        protected global::System.Web.UI.WebControls.TextBox txtReplyUrl;
        protected global::System.Web.UI.WebControls.Label lblPartnerCenterApiRefreshTokenTitle;
        protected global::System.Web.UI.WebControls.TextBox txtPartnerCenterApiRefreshToken;
        protected global::System.Web.UI.WebControls.Literal litRefreshTokenIsCorrect;
        protected global::System.Web.UI.WebControls.Literal litRefreshTokenIsFailed;
        protected global::System.Web.UI.WebControls.Literal litRefreshTokenNotExists;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divRequestPartnerCenterRefreshToken;
        protected global::System.Web.UI.WebControls.LinkButton lnkRequestPartnerCenterRefreshToken;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divUseRefreshToken;
        protected global::System.Web.UI.WebControls.Label lblUseRefreshToken;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkUseRefreshToken;
    }
}
