namespace TalleRex.Portal
{
    public partial class SettingsExternalLogin
    {
        protected global::TalleRex.Portal.CollapsiblePanel secMsAccountLoginPortal;

        protected global::System.Web.UI.WebControls.Panel pnlMsAccountLoginPortal;

        protected global::TalleRex.Portal.SettingsMsExternalLogin msExternalLoginPortal;

        protected global::TalleRex.Portal.CollapsiblePanel secMsAccountLoginWebDav;

        protected global::System.Web.UI.WebControls.Panel pnlMsAccountLoginWebDav;

        protected global::TalleRex.Portal.SettingsMsExternalLogin msExternalLoginWebDav;
    }
}
