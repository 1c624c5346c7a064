/*
 * Edits the bot policy user settings: BindSettings copies the BotPolicyApiKey and BotPolicyEnabled
 * entries into the API key box and checkbox, and SaveSettings writes both back from the controls.
 */
using System;
using System.Web;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.UserControls;
using TalleRex.WebPortal;

namespace TalleRex.Portal.Bot
{
    public class SettingsBotPolicy : TalleRexControlBase, IUserSettingsEditorControl
    {
        protected JQueryLockScreenMessage lockScreenMessage;
        protected System.Web.UI.UpdatePanel BotPolicyPanel;
        protected SimpleMessageBox wspMessageBox;
        protected CollapsiblePanel secPanelSettings;
        protected System.Web.UI.WebControls.Panel PanelSettingsPanel;
        protected System.Web.UI.HtmlControls.HtmlGenericControl tblSettings;
        protected System.Web.UI.WebControls.Localize locApiKey;
        protected PasswordControl txtApiKey;
        protected System.Web.UI.WebControls.RequiredFieldValidator reqApiUserName;
        protected System.Web.UI.WebControls.Label lblEnableBot;
        protected SkinControls.SimpleCheckBox chkEnableBot;

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        public void BindSettings(UserSettings settings)
        {
            ModuleTitleName("SettingsBotPolicy");

            txtApiKey.Text = string.IsNullOrEmpty(settings["BotPolicyApiKey"]) ? "" : settings["BotPolicyApiKey"];
            // A missing entry reads as false. SaveSettings stores "True" or "False", which
            // bool.Parse reads back, while any other non-boolean text throws FormatException.
            chkEnableBot.Checked = bool.Parse(settings["BotPolicyEnabled"] ?? "false");
        }

        public void SaveSettings(UserSettings settings)
        {
            // Whitespace around the key is removed before it is stored.
            settings["BotPolicyApiKey"] = txtApiKey.Text.Trim();
            settings["BotPolicyEnabled"] = chkEnableBot.Checked.ToString();
        }
    }
}
