/*
 * Edits three backup report policy values as text boxes and copies them to and from a UserSettings
 * object. AllKeys lists those same three keys, so a caller can compare the values with another
 * settings object.
 */
using System;
using System.Web.UI;
using TalleRex.EnterpriseServer;

namespace TalleRex.Portal.ExchangeServer
{
    public partial class SettingsBackupReportPolicy : TalleRexControlBase, IUserSettingsEditorControl
    {

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        public void BindSettings(UserSettings settings)
        {
            // Empty or missing values show the defaults 10, 1 and 1.
            txtMaxLastSeenDaysCount.Text = string.IsNullOrEmpty(settings["MaxLastSeenDaysCount"]) ? "10" : settings["MaxLastSeenDaysCount"];
            txtMinCopiesCount.Text = string.IsNullOrEmpty(settings["MinCopiesCount"]) ? "1" : settings["MinCopiesCount"];
            txtMinRestorePointsCount.Text = string.IsNullOrEmpty(settings["MinRestorePointsCount"]) ? "1" : settings["MinRestorePointsCount"];
        }

        public string[] AllKeys => new[] { "MaxLastSeenDaysCount", "MinCopiesCount", "MinRestorePointsCount" };

        /// <summary>
        /// Values are trimmed but not parsed, so they are stored as the text entered.
        /// </summary>
        public void SaveSettings(UserSettings settings)
        {
            settings["MaxLastSeenDaysCount"] = txtMaxLastSeenDaysCount.Text.Trim();
            settings["MinCopiesCount"] = txtMinCopiesCount.Text.Trim();
            settings["MinRestorePointsCount"] = txtMinRestorePointsCount.Text.Trim();
        }
    }
}
