using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using TalleRex.EnterpriseServer;


namespace TalleRex.Portal
{
    public partial class SettingsSelfCreatedCustomersPolicy : TalleRexControlBase, IUserSettingsEditorControl
    {
        /// <summary>
        /// Loads the stored text on the first render, so the editor shows the saved value
        /// without discarding input entered before a postback.
        /// </summary>
        protected void Page_PreRender(object sender, EventArgs e)
        {
            if (!IsPostBack)
                RestoreSettingsFromDb();
        }

        public void BindSettings(UserSettings settings)
        {
            ModuleTitleName($"SettingsCloudAgreementPolicy");
            ckThankYouMessage.Text = settings["SelfCreatedCustomersThankYou"];
        }

        public void SaveSettings(UserSettings settings)
        {
            // The thank-you text is trimmed before it is stored.
            settings["SelfCreatedCustomersThankYou"] = ckThankYouMessage.Text.Trim();
        }

        private void RestoreSettingsFromDb()
        {
            UserSettings settings = ES.Services.Users.GetUserSettings(PanelRequest.UserID, "SelfCreatedCustomersPolicy");
            BindSettings(settings);
        }
    }
}
