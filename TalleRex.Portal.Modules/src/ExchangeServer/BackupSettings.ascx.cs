/*
 * Edits the selected user's backup report policy settings through the embedded
 * SettingsBackupReportPolicy editor. The settings load once, on the first request. On save, if the
 * user has an owner, the editor's values are compared key by key with the owner's stored settings.
 * The policy values are copied into the saved object only when at least one key differs; if none
 * differ, the object sent to the server carries no policy keys.
 */
using System;
using System.Linq;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.UserControls;

namespace TalleRex.Portal.ExchangeServer
{
    public partial class BackupSettings : TalleRexModuleBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Page.IsPostBack)
                return;
            UserSettings userSettings = ES.Services.Users.GetUserSettings(PanelSecurity.SelectedUserId, "SettingsDeviceBackupReportPolicy");
            settings.BindSettings(userSettings);
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            Save();
        }

        protected void btnSaveExit_Click(object sender, EventArgs e)
        {
            if (Save())
                GoBack();
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            GoBack();
        }

        /// <summary>
        /// Returns true only after UpdateUserSettings succeeds. Any exception is shown as an error
        /// and yields false, so Save and Exit stays on the page.
        /// </summary>
        private Boolean Save()
        {
            try
            {
                UserSettings userSettings = new UserSettings();
                userSettings.UserId = PanelSecurity.SelectedUserId;
                userSettings.SettingsName = "SettingsDeviceBackupReportPolicy";
                if (PanelSecurity.SelectedUser.OwnerId > 0)
                {
                    UserSettings parentSettings = ES.Services.Users.GetUserSettings(PanelSecurity.SelectedUser.OwnerId, "SettingsDeviceBackupReportPolicy");
                    UserSettings currentSettings = new UserSettings();
                    settings.SaveSettings(currentSettings);
                    // Values are compared as strings. For example, MinCopiesCount "2" against the
                    // owner's "1" counts as different, so all three editor values are copied into
                    // userSettings.
                    var differentSettings = settings.AllKeys.Any(o => currentSettings[o] != parentSettings[o]);
                    if (differentSettings)
                        settings.SaveSettings(userSettings);
                }
                else 
                    settings.SaveSettings(userSettings);
                ES.Services.Users.UpdateUserSettings(userSettings);
                ShowSuccessMessage("REQUEST_COMPLETE");
                return true;
            }
            catch (Exception ex)
            {
                ShowErrorMessage("REQUEST_COMPLETE", ex);
                return false;
            }
        }

        private void GoBack()
        {
            Response.Redirect(NavigatePageURL("Home", "UserID", PanelSecurity.SelectedUserId.ToString()));
        }
    }
}
