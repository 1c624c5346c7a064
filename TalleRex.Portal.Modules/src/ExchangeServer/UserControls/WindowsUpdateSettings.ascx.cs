/*
 * Edits Windows Update policy for an agent and exchanges it as a JSON string through the Value
 * property. The getter reads the dropdowns and checkboxes into a WindowsUpdateSettings object and
 * serializes it. The setter deserializes a string, fills every control with a stored value or a
 * default, then calls RefreshUI so visibility and enabled states match the loaded values. Change
 * handlers rerun the matching refresh step, so the dependent blocks follow the user's edits.
 * Dropdown values are enum names or numbers, parsed back with Enum.Parse or Convert.
 */
using System;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using TalleRex.Providers.WinAgent;
using TalleRex.Portal.SkinControls;
using Newtonsoft.Json;
using BootstrapDropDownList = TalleRex.Portal.SkinControls.BootstrapDropDownList;

namespace TalleRex.Portal.ExchangeServer.UserControls
{
    public class WindowsUpdateSettings : System.Web.UI.UserControl
    {
        protected CollapsiblePanel colPanelSettings;
        protected Panel pnlSettings;
        protected Label lblEnabled;
        protected BootstrapDropDownList ddlEnabled;
        protected HtmlGenericControl windowsAutoUpdateSettingsBlock;
        protected Label lblAuOptions;
        protected BootstrapDropDownList ddlAuOptions;
        protected HtmlGenericControl windowsAutoUpdateOptionsBlock;
        protected Label lblScheduledInstallDay;
        protected BootstrapDropDownList ddlScheduledInstallDay;
        protected Label lblScheduledInstallTime;
        protected BootstrapDropDownList ddlScheduledInstallTime;
        protected Label lblAutoRebootWithLoggedOnUsers;
        protected SimpleCheckBox chkAutoRebootWithLoggedOnUsers;
        protected Label lblAlwaysAutoRebootAtScheduledTime;
        protected SimpleCheckBox cbAlwaysAutoRebootAtScheduledTime;
        protected Label lblAlwaysAutoRebootAtScheduledTimeMinutes;
        protected TextBox txtAlwaysAutoRebootAtScheduledTimeMinutes;
        protected RequiredFieldValidator valRequiredAlwaysAutoRebootAtScheduledTimeMinutes;
        protected RangeValidator valRangeAlwaysAutoRebootAtScheduledTimeMinutes;
        protected HtmlGenericControl windowsUpdateSettingsBlock;
        protected Label lblIncludeRecommendedUpdates;
        protected SimpleCheckBox chkIncludeRecommendedUpdates;
        protected Label lblAllowMUUpdateService;
        protected SimpleCheckBox cbAllowMUUpdateService;
        protected Label lblSetAutoRestartReqNotificationDismissal;
        protected SimpleCheckBox cbSetAutoRestartRequiredNotificationDismissal;
        protected Label lblAutoRestartReqNotificationDismissal;
        protected BootstrapDropDownList ddlAutoRestartReqNotificationDismissal;
        protected Label lblSetActiveHours;
        protected SimpleCheckBox cbSetActiveHours;
        protected Label lblActiveHoursStart;
        protected BootstrapDropDownList ddlActiveHoursStart;
        protected Label lblActiveHoursEnd;
        protected BootstrapDropDownList ddlActiveHoursEnd;

        /// <summary>
        /// Default reboot delay in minutes, used whenever the value isn't set or is stored as 0.
        /// </summary>
        private const int AlwaysAutoRebootAtScheduledTimeMinutesMinValue = 15;

        public string Value
        {
            get
            {
                // An empty Enabled choice means no policy, so the getter returns null instead of
                // JSON.
                if (string.IsNullOrWhiteSpace(ddlEnabled.SelectedValue))
                {
                    return null;
                }

                // Matches "True", the string that bool.ToString() writes into the dropdown in the
                // setter.
                bool enabled = (ddlEnabled.SelectedValue == bool.TrueString);

                // These defaults remain unless updates are enabled with scheduled install, so a
                // disabled policy serializes AlwaysAutoRebootAtScheduledTime false and a 15-minute
                // delay.
                var windowsUpdateSettings = new TalleRex.Providers.WinAgent.WindowsUpdateSettings
                                            {
                                                NoAutoUpdate = !enabled,
                                                AlwaysAutoRebootAtScheduledTime = false,
                                                AlwaysAutoRebootAtScheduledTimeMinutes = AlwaysAutoRebootAtScheduledTimeMinutesMinValue
                                            };

                if (enabled)
                {
                    windowsUpdateSettings.AuOptions = (WindowsUpdateOptions)Enum.Parse(typeof(WindowsUpdateOptions), ddlAuOptions.SelectedValue);
                    // Day, time and reboot options apply only to the scheduled-install mode; other
                    // modes leave them at the object's defaults.
                    if (windowsUpdateSettings.AuOptions == WindowsUpdateOptions.AutoDownloadAndScheduledInstall)
                    {
                        windowsUpdateSettings.ScheduledInstallDay = (WindowsUpdateDayOfWeen)Enum.Parse(typeof(WindowsUpdateDayOfWeen), ddlScheduledInstallDay.SelectedValue);
                        windowsUpdateSettings.ScheduledInstallTime = int.Parse(ddlScheduledInstallTime.SelectedValue);
                        windowsUpdateSettings.NoAutoRebootWithLoggedOnUsers = !chkAutoRebootWithLoggedOnUsers.Checked;
                        windowsUpdateSettings.AlwaysAutoRebootAtScheduledTime = cbAlwaysAutoRebootAtScheduledTime.Checked;
                        // A blank box falls back to 15. Non-numeric text makes Convert.ToInt32
                        // throw.
                        windowsUpdateSettings.AlwaysAutoRebootAtScheduledTimeMinutes = !string.IsNullOrWhiteSpace(txtAlwaysAutoRebootAtScheduledTimeMinutes.Text)
                            ? Convert.ToInt32(txtAlwaysAutoRebootAtScheduledTimeMinutes.Text)
                            : AlwaysAutoRebootAtScheduledTimeMinutesMinValue;
                    }
                }

                // The fields below are written whether or not updates are enabled.
                windowsUpdateSettings.IncludeRecommendedUpdates = chkIncludeRecommendedUpdates.Checked;
                windowsUpdateSettings.AllowMUUpdateService = cbAllowMUUpdateService.Checked;
                windowsUpdateSettings.SetAutoRestartRequiredNotificationDismissal = cbSetAutoRestartRequiredNotificationDismissal.Checked;
                // The dropdown holds enum names, so the selected text parses straight back into
                // the enum.
                windowsUpdateSettings.AutoRestartRequiredNotificationDismissal =
                    (AutoRestartRequiredNotificationDismissalEnum)
                    Enum.Parse(typeof(AutoRestartRequiredNotificationDismissalEnum), ddlAutoRestartReqNotificationDismissal.SelectedValue);
                windowsUpdateSettings.SetActiveHours = cbSetActiveHours.Checked;
                windowsUpdateSettings.ActiveHoursStart = Convert.ToInt32(ddlActiveHoursStart.SelectedValue);
                windowsUpdateSettings.ActiveHoursEnd = Convert.ToInt32(ddlActiveHoursEnd.SelectedValue);

                // JSON from this getter is what the setter reads back in.
                return JsonConvert.SerializeObject(windowsUpdateSettings);
            }

            set
            {
                // A null or blank string gives a null object, and every control below then takes
                // its default.
                var windowsUpdateSettings = string.IsNullOrWhiteSpace(value)
                                                ? null
                                                : JsonConvert.DeserializeObject<TalleRex.Providers.WinAgent.WindowsUpdateSettings>(value);

                // Stored NoAutoUpdate false becomes "True"; with no settings the dropdown is set
                // to the empty choice, which the getter reads back as null.
                ddlEnabled.SelectedValue = windowsUpdateSettings != null ? (!windowsUpdateSettings.NoAutoUpdate).ToString() : String.Empty;
                ddlAuOptions.SelectedValue = (windowsUpdateSettings?.AuOptions ?? WindowsUpdateOptions.AutoDownloadAndScheduledInstall).ToString();
                ddlScheduledInstallDay.SelectedValue = (windowsUpdateSettings?.ScheduledInstallDay ?? WindowsUpdateDayOfWeen.EveryDay).ToString();
                ddlScheduledInstallTime.SelectedValue = (windowsUpdateSettings?.ScheduledInstallTime ?? 0).ToString();
                // Inverted flag: a missing value counts as NoAutoRebootWithLoggedOnUsers true, so
                // the box starts unchecked.
                chkAutoRebootWithLoggedOnUsers.Checked = !(windowsUpdateSettings?.NoAutoRebootWithLoggedOnUsers ?? true);

                chkIncludeRecommendedUpdates.Checked = windowsUpdateSettings?.IncludeRecommendedUpdates ?? false;

                cbAllowMUUpdateService.Checked = windowsUpdateSettings?.AllowMUUpdateService ?? false;
                cbSetAutoRestartRequiredNotificationDismissal.Checked = windowsUpdateSettings?.SetAutoRestartRequiredNotificationDismissal ?? false;
                ddlAutoRestartReqNotificationDismissal.SelectedValue =
                    (windowsUpdateSettings?.AutoRestartRequiredNotificationDismissal ?? AutoRestartRequiredNotificationDismissalEnum.NotConfigured).ToString();
                cbAlwaysAutoRebootAtScheduledTime.Checked = windowsUpdateSettings?.AlwaysAutoRebootAtScheduledTime ?? false;
                // A stored 0 and a missing object both show 15; stored 30 shows "30".
                txtAlwaysAutoRebootAtScheduledTimeMinutes.Text =
                    (windowsUpdateSettings == null || windowsUpdateSettings.AlwaysAutoRebootAtScheduledTimeMinutes == 0
                         ? AlwaysAutoRebootAtScheduledTimeMinutesMinValue
                         : windowsUpdateSettings.AlwaysAutoRebootAtScheduledTimeMinutes).ToString();
                cbSetActiveHours.Checked = windowsUpdateSettings?.SetActiveHours ?? false;
                ddlActiveHoursStart.SelectedValue = (windowsUpdateSettings?.ActiveHoursStart ?? 0).ToString();
                ddlActiveHoursEnd.SelectedValue = (windowsUpdateSettings?.ActiveHoursEnd ?? 0).ToString();

                // Runs after every control is filled, because each refresh step reads the values
                // just set.
                RefreshUI();
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Each handler reruns only the refresh step that depends on its control.
        /// </summary>
        protected void ddlAuOptions_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            RefreshUIAuOptions();
        }

        protected void ddlEnabled_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            RefreshUIEnabledDdl();
        }

        protected void cbSetAutoRestartRequiredNotificationDismissal_CheckedChanged(object sender, EventArgs e)
        {
            RefreshUIAutoRestartRequiredNotificationDismissal();
        }

        protected void cbAlwaysAutoRebootAtScheduledTime_CheckedChanged(object sender, EventArgs e)
        {
            RefreshUIAlwaysAutoRebootAtScheduledTime();
        }

        protected void cbSetActiveHours_CheckedChanged(object sender, EventArgs e)
        {
            RefreshUISetActiveHours();
        }

        private void RefreshUIEnabledDdl()
        {
            // Both blocks are shown only for "True", so an empty or "False" choice hides them.
            windowsAutoUpdateSettingsBlock.Visible = (ddlEnabled.SelectedValue == bool.TrueString);
            windowsUpdateSettingsBlock.Visible = (ddlEnabled.SelectedValue == bool.TrueString);
        }

        private void RefreshUIAuOptions()
        {
            // The schedule options block is visible only in the scheduled-install mode.
            windowsAutoUpdateOptionsBlock.Visible = (ddlAuOptions.SelectedValue == WindowsUpdateOptions.AutoDownloadAndScheduledInstall.ToString());
        }

        private void RefreshUIAutoRestartRequiredNotificationDismissal()
        {
            ddlAutoRestartReqNotificationDismissal.Enabled = cbSetAutoRestartRequiredNotificationDismissal.Checked;
        }

        private void RefreshUIAlwaysAutoRebootAtScheduledTime()
        {
            txtAlwaysAutoRebootAtScheduledTimeMinutes.Enabled = cbAlwaysAutoRebootAtScheduledTime.Checked;
        }

        private void RefreshUISetActiveHours()
        {
            ddlActiveHoursStart.Enabled = cbSetActiveHours.Checked;
            ddlActiveHoursEnd.Enabled = cbSetActiveHours.Checked;
        }

        /// <summary>
        /// Applies every dependent visibility and enabled rule in one pass; the setter needs this
        /// because setting SelectedValue or Checked in code raises no change events.
        /// </summary>
        private void RefreshUI()
        {
            RefreshUIEnabledDdl();
            RefreshUIAuOptions();
            RefreshUIAutoRestartRequiredNotificationDismissal();
            RefreshUIAlwaysAutoRebootAtScheduledTime();
            RefreshUISetActiveHours();
        }
    }
}
