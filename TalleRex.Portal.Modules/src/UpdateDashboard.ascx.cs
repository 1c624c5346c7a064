/*
 * Runs the server update dashboard. Maintenance mode, the last update log and update progress are
 * read from the enterprise services on every request, while the notification e-mail, latest
 * version and server machine list load only on first load. They also reload in a later request
 * whose progress check finds the service's dashboard-refresh flag set to "1". Two hidden fields
 * carry the maintenance and tasks timer flags across postbacks, and LoadMaintenanceMode reads the
 * tasks flag before LoadProgress rewrites it in the same request. Upgrade actions, per row or for
 * the checked rows, are refused while a scheduled upgrade task is running or the update schedule
 * exists. Otherwise they start the upgrade, save the notification e-mail list and refresh the
 * progress display.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.Core;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Base.Upgrade;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Portal.NotificationSystem.Notifications;
using ServerMachine = TalleRex.EnterpriseServer.Base.Upgrade.ServerMachine;

namespace TalleRex.Portal
{
    public partial class UpdateDashboard : TalleRexModuleBase
    {
        /// <summary>
        /// Set only when LoadLastVersionNumber runs and the service does not return the "-3400"
        /// value; the property is not kept across postbacks.
        /// </summary>
        public string LastVersion { get; set; }
        /// <summary>
        /// Substring match: true if the name of any running background task contains the
        /// scheduled-upgrade task name.
        /// </summary>
        public bool IsScheduleUpdateExecuting()
        {
            return ES.Services.Tasks.GetProcessTaskNames(BackgroundTaskStatus.Running).Where(t => t.Contains("UpgradeServerByScheduledTimeTask")).ToList().Count > 0;
        }

        /// <summary>
        /// Scans only the first table of the selected user's schedules and returns on the first row
        /// whose TaskID equals the update task ID; false when no row matches.
        /// </summary>
        public bool IsUpdateTaskCreated()
        {
            foreach (DataRow r in ES.Services.Scheduler.GetSchedules(PanelSecurity.SelectedUserId).Tables[0].Rows)
            {
                if ((string) r["TaskID"] == "SCHEDULE_TASK_UPDATE_SERVERS")
                {
                    return true;
                }
            }
            return false;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Re-evaluates the data-binding expressions inside divUpdateScript on every request.
            divUpdateScript.DataBind();

            // Runs before the servers are bound, so on first load dlServers has no items and the
            // Off-mode loop over the row upgrade buttons does nothing.
            LoadMaintenanceMode();
            if (!IsPostBack)
            {
                // Settings come from user id 1 under "UpdateDashboard"; a saved e-mail list wins,
                // otherwise the effective user's own address is used.
                var userSettings = ES.Services.Users.GetUserSettings(1, "UpdateDashboard");
                var userInfo = ES.Services.Users.GetUserById(PanelSecurity.EffectiveUserId);
                txtMail.Text = !string.IsNullOrEmpty(userSettings["EmailsNotification"]) ? userSettings["EmailsNotification"] : userInfo.Email;
                ES.Services.Servers.ResetCache();
                LoadLastVersionNumber();
                LoadMachines();
            }

            // Run on every request, postbacks included, so the log and progress follow the current
            // server state.
            LoadLastLog();
            LoadProgress();

            // Must follow binding so the repeater rows exist.
            ExcludeControlsFromUpdatePanel();
        }

        /// <summary>
        /// Registers each row's log button as a full postback trigger, because the file download it
        /// starts writes to the response and cannot run inside a partial UpdatePanel postback.
        /// </summary>
        private void ExcludeControlsFromUpdatePanel()
        {
            foreach (RepeaterItem item in dlServers.Items)
            {
                var btnGetLog = item.FindControl("btnGetLog") as Button;
                ScriptManager.GetCurrent(Page).RegisterPostBackControl(btnGetLog);
            }
        }

        /// <summary>
        /// Load latest version number
        /// </summary>
        private void LoadLastVersionNumber()
        {
            try
            {
                LastVersion = ES.Services.System.GetLatestVersionNumber();
                // On this returned value the version label and UpdateNotification stay untouched;
                // a result message is shown and the latestVersionUnavailable flag is set instead.
                if (LastVersion == "-3400")
                {
                    ShowResultMessage(-3401);
                    latestVersionUnavailable = true;
                    return;
                }
                lblLatest.Text = LastVersion;
                DateTime? buildDate = ES.Services.System.GetBuildDate(LastVersion);
                if (buildDate != null)
                {
                    // The build date is appended after the version in parentheses, formatted with
                    // "g" (short date and time in the current culture).
                    lblDbLatest.Text = " (" + buildDate.Value.ToString("g") + ")";
                }

                UpdateNotification.LastVersion = LastVersion;
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("GET_LATEST_VERSION", ex);
            }
        }

        private void LoadMachines()
        {
            try
            {
                // Describes the machine running the portal: its SID, GUID and Azure flag, plus one
                // "Portal" component whose Description holds the installed setup version. This
                // object is passed to GetServerMachines.
                var machineForLoading = new ServerMachine()
                {
                    SID = Runtime.OS.GetMachineSid(),
                    Guid = Runtime.OS.GetMachineGuid(),
                    IsAzure = AzureDeploy.Instance.IsAzure()
                };
                machineForLoading.Components.Add(new ServerComponent()
                {
                    Name = "Portal",
                    Description = Runtime.OS.Setup.CurrentVersion.Version.ToString(),
                    IsAzure = machineForLoading.IsAzure
                });
                var serverMachines = ES.Services.System.GetServerMachines(machineForLoading);
                // The same array feeds the repeater, the registry-access check in FillAuditLog and
                // the schedule control.
                dlServers.DataSource = serverMachines;
                dlServers.DataBind();
                FillAuditLog(serverMachines);
                UpdateDashboardScheduleTime.ServerMachines = serverMachines.ToList();
                
                // A warning only; the machine list stays shown when components differ in version.
                if (ES.Services.System.AnyComponentDifferentVersion())
                {
                    messageBox.ShowWarningMessage("ComponentDifferentVersion");
                }
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("LoadMachines", ex);
            }
        }

        /// <summary>
        /// Stored as bool.ToString() text ("True"/"False"); an empty or any other value reads as
        /// false.
        /// </summary>
        protected bool MaintenanceTimerEnabled
        {
            get { return hdnMaintenanceTimerEnabled.Value == bool.TrueString; }
            set { hdnMaintenanceTimerEnabled.Value = value.ToString(); }
        }

        protected bool TasksTimerEnabled
        {
            get { return hdnTasksTimerEnabled.Value == bool.TrueString; }
            set { hdnTasksTimerEnabled.Value = value.ToString(); }
        }

        private void LoadLastLog()
        {
            try
            {
                // While the maintenance timer flag is set, the label keeps its previous text and
                // no log is fetched.
                if (MaintenanceTimerEnabled)
                    return;

                lblLastLog.Text = "";
                var lastLog = ES.Services.System.GetLastUpdateLog();

                // Each entry adds its PreText followed by its formatted execution log, so entries
                // appear in the order the service returns them.
                foreach (var update in lastLog)
                {
                    lblLastLog.Text += update.PreText;
                    lblLastLog.Text = lblLastLog.Text + UserControls.AuditLogControl.FormatExecutionLog(update.ExecutionLog, update.StartDate, GetSharedLocalizedString);
                }

                // Covers both an empty log list and entries whose text adds up to nothing.
                if (lblLastLog.Text == "")
                {
                    lblLastLog.Text =
                        "Update was more than 3 days ago, please find it in Audit Log using the item name " +
                        "'" + "Update servers" + "'" + " or the task name " + "'" + "UPDATE_SERVER_WITH_SCHEDULER" + "'";
                }
            }
            catch (Exception ex)
            {
                // Errors matched by IsPortalLoadingError are swallowed silently; any other error
                // is shown in the message box.
                if (!IsPortalLoadingError(ex))
                    messageBox.ShowErrorMessage("LoadLastLog", ex);
            }
        }

        private void LoadProgress()
        {
            try
            {
                // Busy state: either a scheduled upgrade task is running or the update schedule
                // exists for the selected user.
                if (IsScheduleUpdateExecuting() || IsUpdateTaskCreated())
                {
                    // Disables every button and check box under panMachines except btnForceStop,
                    // which is forced enabled so the update can still be stopped.
                    EnablePanelControls(panMachines, false, "btnForceStop");
                    lblUpdateProgress.Visible = true;

                    ImageLoading.Visible = btnForceStop.Visible = true;
                    ImageLoading.ImageUrl = GetThemedImage("loading.gif");

                    lblUpdateProgress.Text = "Update is in progress";
                    // Refines the text when the scheduled task runs but maintenance mode has not
                    // yet reached On.
                    if (IsScheduleUpdateExecuting() && ES.Services.System.GetMaintenanceMode() != MaintenanceMode.On)
                    {
                        lblUpdateProgress.Text = "Schedule Update is waiting for Running Tasks";
                    }

                    // Only one timer flag is set at a time: tasks on and maintenance off while
                    // busy.
                    TasksTimerEnabled = true;
                    MaintenanceTimerEnabled = false;
                }
                else
                {
                    TasksTimerEnabled = false;
                    // A "1" flag causes a one-time full reload of the version, machines and mode,
                    // then the flag is reset to "0" so later requests skip it.
                    if (ES.Services.System.GetNeedUpdateDashboard() == "1")
                    {
                        ES.Services.Servers.ResetCache();
                        LoadLastVersionNumber();
                        LoadMachines();
                        LoadMaintenanceMode();
                        ES.Services.System.SetNeedUpdateDashboard("0");
                    }
                    MaintenanceMode mmode = ES.Services.System.GetMaintenanceMode();
                    // Buttons and check boxes are enabled only when maintenance mode is On;
                    // btnGetLog and btnForceStop are always forced enabled.
                    EnablePanelControls(panMachines, mmode == MaintenanceMode.On, "btnGetLog", "btnForceStop");
                    ImageLoading.Visible = btnForceStop.Visible = false;
                    lblUpdateProgress.Text = "Update completed";
                }

                // DataSource is only set in a request where LoadMachines ran, since it is not kept
                // across postbacks. Example: one machine has UpdateUnavailable and the other
                // reports PrimaryServerVersion equal to LastVersion, so both are disabled. An
                // empty array also disables them, because All is true on no elements.
                if (dlServers.DataSource is ServerMachine[] servers && servers.All(m => m.UpdateUnavailable || m.PrimaryServerVersion == LastVersion))
                {
                    chkSelectAll.Enabled = btnUpgradeAll.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                if (!IsPortalLoadingError(ex))
                    messageBox.ShowErrorMessage("LoadProgress", ex);
            }
        }

        /// <summary>
        /// Classifies by message text only: two trimmed suffix checks and two substring checks.
        /// </summary>
        private static bool IsPortalLoadingError(Exception ex)
        {
            return ex.Message.Trim().EndsWith("SiteSettings.config'.") || ex.Message.Trim().EndsWith("404: Not Found.")
                || ex.Message.Contains("WSE542") || ex.Message.Contains("GetAuditLogRecordsPaged");
        }

        /// <summary>
        /// Recursive walk over the control tree; only Button and CheckBox instances change state,
        /// and other web controls are left as they are. A control whose ID is in excludes is set
        /// enabled and its children are not visited, because continue skips the recursive call.
        /// </summary>
        private void EnablePanelControls(Control p, bool enableOrDisable, params string[] excludes)
        {
            foreach (Control c in p.Controls)
            {
                var wc = c as WebControl;
                if (wc != null)
                {
                    if (excludes.Contains(wc.ID))
                    {
                        wc.Enabled = true;
                        continue;
                    }

                    if (wc as Button != null || wc as CheckBox != null)
                        wc.Enabled = enableOrDisable;
                }

                EnablePanelControls(c, enableOrDisable, excludes);
            }
        }

        private void LoadMaintenanceMode()
        {
            try
            {
                // Every mode label, the mode buttons and the second loading image start hidden, so
                // only the current mode's set becomes visible below.
                lblModeOff.Visible = false;
                lblModeStarting.Visible = false;
                lblModeStartingTasks.Visible = false;
                lblModeOn.Visible = false;
                btnSetModeOff.Visible = false;
                btnSetModeOn.Visible = false;
                
                ImageLoading2.ImageUrl = GetThemedImage("loading.gif");
                ImageLoading2.Visible = false;
                
                MaintenanceMode mmode = ES.Services.System.GetMaintenanceMode();
                switch (mmode)
                {
                    // Off: the per-row upgrade buttons and upgrade-all are disabled and the
                    // schedule controls are enabled.
                    case MaintenanceMode.Off:
                        lblModeOff.Visible = true;
                        btnSetModeOn.Visible = true;
                        chkAutoDisableMode.Enabled = true;
                        MaintenanceTimerEnabled = false;
                        foreach (RepeaterItem item in dlServers.Items)
                        {
                            var btnUpdateServers = (Button) item.FindControl("btnUpgrade");
                            btnUpdateServers.Enabled = false;
                        }
                        btnUpgradeAll.Enabled = false;
                        UpdateDashboardScheduleTime.EnableControls(true);
                        break;
                    case MaintenanceMode.Starting:
                        lblModeStarting.Visible = true;
                        lblModeStartingTasks.Visible = true;
                        btnSetModeOff.Visible = true;
                        ImageLoading2.Visible = true;
                        chkAutoDisableMode.Enabled = false;
                        // The scheduled-upgrade task is left out of the list; running tasks "A"
                        // and "B" show as "(A, B)".
                        var runningTasks = ES.Services.Tasks.GetProcessTaskNames(BackgroundTaskStatus.Running)
                            .Where(t => !t.Contains("UpgradeServerByScheduledTimeTask"));
                        lblModeStartingTasks.Text = runningTasks.Any() ? "(" + string.Join(", ", runningTasks) + ")" : "(no running tasks)";
                        // TasksTimerEnabled here holds the value posted back from the previous
                        // response, because LoadProgress sets it later in Page_Load.
                        if (!TasksTimerEnabled)
                            MaintenanceTimerEnabled = true;
                        UpdateDashboardScheduleTime.EnableControls(false);
                        break;
                    // On: only the Off button shows, and the schedule controls and auto-disable
                    // check box stay disabled.
                    case MaintenanceMode.On:
                        lblModeOn.Visible = true;
                        btnSetModeOff.Visible = true;
                        chkAutoDisableMode.Enabled = false;
                        MaintenanceTimerEnabled = false;
                        UpdateDashboardScheduleTime.EnableControls(false);
                        break;
                }
            }
            catch (Exception ex)
            {
                if (!IsPortalLoadingError(ex))
                    messageBox.ShowErrorMessage("LoadMaintenanceMode", ex);
            }
        }

        protected void dlServers_OnRowCommand(object sender, RepeaterCommandEventArgs e)
        {
            // The same busy check used by LoadProgress; no command runs while an update is pending
            // or running.
            if (IsScheduleUpdateExecuting() || IsUpdateTaskCreated())
            {
                messageBox.ShowWarningMessage("UPGRADE_SERVER_TASK_EXIST");
                return;
            }
            // The command argument must parse as an integer for both commands.
            var serverId = Convert.ToInt32(e.CommandArgument);
            var action = e.CommandName;
            switch (action)
            {
                // upgrade
                case "Upgrade":
                    UpgradeServer(serverId.ToString(), chkAutoDisableMode.Checked);
                    break;
                case "GetLog":
                    try
                    {
                        var log = ES.Services.System.GetInstallationLog(serverId);
                        // Sends the installation log as a plain-text file download, which needs
                        // the full postback registered in ExcludeControlsFromUpdatePanel.
                        HttpContext.Current.Response.Download("CYNEDEXInstallation.log.txt", "text/plain", log);
                    }
                    catch (Exception ex)
                    {
                        messageBox.ShowErrorMessage("UPGRADE_GET_LOG", ex);
                    }
                    break;
            }
        }

        private void UpgradeServer(string serverId, bool autoDisableMode)
        {
            try
            {
                // The server id goes to the service as a string, the same parameter that carries
                // the comma-joined list in btnUpgradeAll_OnClick.
                ES.Services.System.Upgrade(serverId, autoDisableMode);
                // update e-mails
                var settings = ES.Services.Users.GetUserSettings(1, "UpdateDashboard");
                // The e-mail list is saved after the upgrade call, so a failing Upgrade leaves the
                // stored addresses unchanged.
                settings["EmailsNotification"] = txtMail.Text;
                ES.Services.Users.UpdateUserSettings(settings);

                messageBox.ShowSuccessMessage("UPGRADE_SERVER");
                LoadProgress();

                // On Azure the portal deployment itself is also updated after the servers.
                if (AzureDeploy.Instance.IsAzure())
                {
                    AzureDeploy.Instance.Update(ServerTypes.Portal);
                }
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("UPGRADE_SERVER", ex);
            }
        }

        protected void btnUpgradeAll_OnClick(object sender, EventArgs e)
        {
            try
            {
                if (IsScheduleUpdateExecuting() || IsUpdateTaskCreated())
                {
                    messageBox.ShowWarningMessage("UPGRADE_SERVER_TASK_EXIST");
                    return;
                }
                var ids = new List<string>();
                var buttons = new List<Button>();
                // For each checked row, collects the value of its hidden primary server id and its
                // upgrade button; checked rows with ids "3" and "7" give "3,7" below.
                foreach (RepeaterItem item in dlServers.Items)
                {
                    var chkSelectService = (CheckBox) item.FindControl("chkSelectService");
                    if (chkSelectService.Checked)
                    {
                        var hdnPrimaryServerId = (HiddenField) item.FindControl("hdnPrimaryServerId");
                        ids.Add(hdnPrimaryServerId.Value);
                        buttons.Add((Button) item.FindControl("btnUpgrade"));
                    }
                }
                // A warning is shown when no row is checked, and no service call is made.
                if (!ids.Any())
                {
                    messageBox.ShowWarningMessage("SELECT_ONE_SERVER");
                    return;
                }

                ES.Services.System.Upgrade(String.Join(",", ids), chkAutoDisableMode.Checked);
                var settings = ES.Services.Users.GetUserSettings(1, "UpdateDashboard");
                settings["EmailsNotification"] = txtMail.Text;
                ES.Services.Users.UpdateUserSettings(settings);
                // Relabels only the upgrade buttons of the rows included in the request.
                buttons.ForEach(b => b.Text = "Update is in progress");

                messageBox.ShowSuccessMessage("UPGRADE_SERVER");
                LoadProgress();
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("UPGRADE_SERVER", ex);
            }
        }

        protected void btnSetModeOn_OnClick(object sender, EventArgs e)
        {
            // Requests Starting rather than On, so the page then shows the Starting labels and
            // running-task list.
            ES.Services.System.SetMaintenanceMode(MaintenanceMode.Starting);
            LoadMaintenanceMode();
        }

        protected void btnSetModeOff_OnClick(object sender, EventArgs e)
        {
            ES.Services.System.SetMaintenanceMode(MaintenanceMode.Off);
            LoadMaintenanceMode();
        }

        protected void btnUpgrade_OnClick(object sender, EventArgs e)
        {
            // Only changes the clicked button's caption.
            var lastClickedBtn = (Button) sender;
            lastClickedBtn.Text = "Update is in progress";
        }

        protected void btnForceStop_OnClick(object sender, EventArgs e)
        {
            try
            {
                ES.Services.System.ForceStop();
                messageBox.ShowSuccessMessage("UPGRADE_FORCE_STOP");
                // The progress label is overwritten after LoadProgress, which sets its own "Update
                // completed" or "in progress" text.
                LoadProgress();
                LoadLastLog();
                lblUpdateProgress.Text = "Update stopped";
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("UPGRADE_FORCE_STOP", ex);
            }
        }

        private void FillAuditLog(ServerMachine[] serverMachines)
        {
            var parameters = new List<KeyValuePair>();
            // Only machines without a GUID are reported. The first component's name is used when
            // present, so SID "S-1" with component "Portal" gives "S-1(Portal)", and a machine
            // without components or names gives just its SID.
            serverMachines.Where(sm => !sm.Guid.HasValue).ToList().ForEach(sm =>
            {
                var sc = sm.Components.FirstOrDefault();
                var name = sc == null ? String.Empty : sc.Name;
                parameters.Add(string.IsNullOrEmpty(name)
                    ? new KeyValuePair { Key = "SID", Value = sm.SID }
                    : new KeyValuePair { Key = "SID (name)", Value = sm.SID + "(" + name + ")" });
            });
            if (parameters.Any())
            {
                // Only the values are joined into the warning; the keys are not written.
                ES.Services.AuditLog.WriteWarning(
                    "SYSTEM",
                    "LOAD_MACHINES", "",
                    "Unauthorized access to registry. You can ignore this error if the servers are correctly displayed on the 'Updated Dashboard' page.",
                    String.Join(", ", parameters.Select(p => p.Value).ToArray()));
                messageBox.ShowWarningMessage("UNAUTHORIZED_ACCESS_TO_REGISTRY");
            }
        }

        protected void btnUpdateNotificationEmails_OnClick(object sender, EventArgs e)
        {
            try
            {
                var settings = ES.Services.Users.GetUserSettings(1, "UpdateDashboard");
                settings["EmailsNotification"] = txtMail.Text;
                ES.Services.Users.UpdateUserSettings(settings);
                // Saving the e-mail list ends with a redirect to the browse page instead of
                // refreshing this control.
                RedirectToBrowsePage();
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("UPGRADE_SERVER", ex);
            }
        }
    }
}
