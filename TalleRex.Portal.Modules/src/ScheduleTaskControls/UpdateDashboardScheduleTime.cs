/*
 * Lets an administrator create, update, run once or remove the scheduler entry for the
 * server-update task. On the first request BindSchedule looks up the existing schedule by task id,
 * fills the checkboxes, server selection, start time and day fields from it and keeps its id in a
 * hidden field; BindButtons then sets button availability from running tasks, maintenance mode and
 * existing schedules. The save and start-now handlers build a ScheduleInfo through CreateSchedule
 * from the current control values, store it through the scheduler service, save the notification
 * addresses from the parent's txtMail box in user settings and redirect. The hidden scheduleId
 * decides whether saving adds or updates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.Upgrade;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls.EventViewer;
using System.Web.UI.WebControls;

namespace TalleRex.Portal.ScheduleTaskControls
{
    public class UpdateDashboardScheduleTime : TalleRexModuleBase
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected UpdatePanel updPanel;
        protected HiddenField itemIdOfOrg;
        protected HiddenField organizationId;
        protected HiddenField organizationPackageId;
        protected HiddenField scheduleId;
        protected Panel panelSchedule;
        protected Label Label1;
        protected ServerMachinesDropDownList ServerMachinesDropDownList;
        protected Label lblDisableMaintenanceMode;
        protected SimpleCheckBox chkDisableMaintenanceMode;
        protected Label lblExecuteOnce;
        protected SimpleCheckBox chkExecuteOnce;
        protected Label lblSchedule;
        protected BootstrapDropDownList ddlSchedule;
        protected Label lblStartTime;
        protected ScheduleTime timeStartTime;
        protected HtmlGenericControl tblWeekly;
        protected Label lblWeekDay;
        protected TextBox txtWeekDay;
        protected RequiredFieldValidator RequiredFieldValidator3;
        protected RangeValidator RangeValidatorWeekDay;
        protected HtmlGenericControl tblMonthly;
        protected Label lblMonthDay;
        protected TextBox txtMonthDay;
        protected RequiredFieldValidator RequiredFieldValidator4;
        protected SimpleButton btnCreateOrUpdateSchedule;
        protected SimpleButton btnStartNow;
        protected SimpleButton btnRemove;

        /// <summary>
        /// Task id used to look up the schedule, and written as TaskId into the schedule and each
        /// of its parameters.
        /// </summary>
        private const string _scheduleTaskId = "SCHEDULE_TASK_UPDATE_SERVERS_BY_SCHEDULED_TIME";
        /// <summary>
        /// The parameter ids below are read in BindSchedule and written in CreateSchedule; both
        /// must use the same strings.
        /// </summary>
        private const string _notificationEmailsParameterId = "NOTIFICATION_EMAILS";
        private const string _serverMachinesId = "SERVER_MACHINES_ID";
        private const string _autoDisableMaintenanceMode = "AUTO_DISABLE_MAINTENANCE_MODE";
        private const string _removeScheduleAfterExecutionParameterId = "REMOVE_SCHEDULE_AFTER_EXECUTION";
        /// <summary>
        /// Passed to ServerMachinesDropDownList only on the first, non-postback load.
        /// </summary>
        public List<ServerMachine> ServerMachines { get; set; }
        public string EmailsNotification { get; set; }

        /// <summary>
        /// Sets one enabled state on the server dropdown, both checkboxes, the schedule inputs and
        /// all three buttons.
        /// </summary>
        public void EnableControls(bool enable)
        {
            ServerMachinesDropDownList.EnableDdl(enable);
            chkDisableMaintenanceMode.Enabled = enable;
            chkExecuteOnce.Enabled = enable;
            ddlSchedule.Enabled = enable;
            timeStartTime.Enabled = enable;
            txtWeekDay.Enabled = enable;
            txtMonthDay.Enabled = enable;
            btnStartNow.Enabled = enable;
            btnCreateOrUpdateSchedule.Enabled = enable;
            btnRemove.Enabled = enable;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Binding only on the first request keeps postbacks from overwriting what the user has
            // typed or selected.
            if (!IsPostBack)
            {
                ServerMachinesDropDownList.ServerMachines = ServerMachines;
                BindSchedule();
                BindButtons();
            }
        }

        /// <summary>
        /// Get data for any existing schedulers by Task Id and combines with ScheduleParameters.
        /// </summary>
        /// <returns></returns>
        private ScheduleInfo GetSchedule()
        {
            // Only the first schedule found for the task id is used. A missing schedule raises
            // KeyNotFoundException, which the catch turns into a null result; if fetching
            // parameters fails instead, the schedule found so far is returned with Parameters not
            // set here.
            ScheduleInfo ret = null;
            try
            {
                ret = ES.Services.Scheduler.GetSchedulesByTask(_scheduleTaskId).FirstOrDefault();
                if (ret == null)
                {
                    throw new KeyNotFoundException("Scheduler with Task Id: " + _scheduleTaskId + " not found");
                }

                var scheduleTaskParameters = ES.Services.Scheduler.GetScheduleParameters(_scheduleTaskId, ret.ScheduleId);
                // Copies the fetched parameters one by one into a new array of the same length.
                ret.Parameters = new ScheduleTaskParameterInfo[scheduleTaskParameters.Length];
                var i = 0;
                foreach (var scheduleTaskParameter in scheduleTaskParameters)
                {
                    ret.Parameters[i] = scheduleTaskParameter;
                    i++;
                }
                return ret;

            }
            catch (Exception)
            {                
                return ret;
            }
        }

        /// <summary>
        /// Fills the form from the stored schedule, or from defaults when there is none; any
        /// exception is shown in the message box rather than thrown.
        /// </summary>
        private void BindSchedule()
        {
            try
            {
                var schedule = GetSchedule();
                // With no schedule, auto-disable of maintenance mode defaults to on, execute once
                // to off, and only the create button is shown.
                if (schedule == null)
                {
                    chkDisableMaintenanceMode.Checked = true;
                    chkExecuteOnce.Checked = false;
                    btnRemove.Visible = false;
                    btnStartNow.Visible = false;
                    btnCreateOrUpdateSchedule.Text = "Create Auto-Update Schedule";

                }
                else
                {
                    // Parameters
                    bool autoDisableMaintenanceMode;
                    // A missing parameter or an unparsable value leaves the flag false, since
                    // TryParse yields false on failure.
                    bool.TryParse(
                        schedule.Parameters.FirstOrDefault(p => p.ParameterId == _autoDisableMaintenanceMode)
                            ?.ParameterValue, out autoDisableMaintenanceMode);
                    chkDisableMaintenanceMode.Checked = autoDisableMaintenanceMode;


                    bool executeOnce;
                    var removeScheduleAfterExecStr =
                        schedule.Parameters.FirstOrDefault(
                            p => p.ParameterId == _removeScheduleAfterExecutionParameterId)
                            ?.ParameterValue;
                    bool.TryParse(
                        removeScheduleAfterExecStr, out executeOnce);
                    chkExecuteOnce.Checked = executeOnce;

                    // Server Machines:
                    var serverIds = schedule.Parameters
                        .FirstOrDefault(p => p.ParameterId == _serverMachinesId)
                        ?.ParameterValue
                        .Split(',');

                    // Server ids are stored as one comma-separated string, so "3,7" becomes
                    // ["3","7"]; with no such parameter the selection is set to null.
                    ServerMachinesDropDownList.SelectedServerMachines = serverIds == null ? null : serverIds.ToList();

                    // Keeping the id in the hidden field makes CreateSchedule carry it, so a save
                    // updates this schedule instead of adding one.
                    scheduleId.Value = schedule.ScheduleId.ToString();

                    // Schedule
                    timeStartTime.SelectedValue = schedule.StartTime;
                    // The one stored WeekMonthDay fills both day boxes, since it means a weekday
                    // or a month day depending on the schedule type.
                    txtWeekDay.Text = schedule.WeekMonthDay.ToString();
                    txtMonthDay.Text = schedule.WeekMonthDay.ToString();

                    // Dropdown indexes 0, 1 and 2 stand for daily, weekly and monthly, matching
                    // ScheduleTypeId and ToggleControls; any other type leaves the selection as it
                    // is.
                    switch (schedule.ScheduleType)
                    {
                        case ScheduleType.Daily:
                            ddlSchedule.SelectedIndex = 0;
                            break;
                        case ScheduleType.Monthly:
                            ddlSchedule.SelectedIndex = 2;
                            break;
                        case ScheduleType.Weekly:
                            ddlSchedule.SelectedIndex = 1;
                            break;
                        default:
                            break;
                    }

                    btnRemove.Visible = true;
                    btnStartNow.Visible = true;
                    btnCreateOrUpdateSchedule.Text = "Auto-Update Schedule";
                }
                // Shows the day field that fits the selected schedule type.
                ToggleControls();
            }
            catch (Exception ex)
            {
                MessageBox.RenderMessage(MessageBoxType.Error, "GetSchedule", ex.Message, ex);
            }
        }

        private void BindButtons()
        {
            try
            {
                // Check whether its not allowed to create schedules while any task is running
                var processTaskNames = ES.Services.Tasks.GetProcessTaskNames(BackgroundTaskStatus.Running)
                                                                          .Where(t => t.Contains("UpgradeServerByScheduledTimeTask") || t.Contains("UPDATE_SERVER_WITH_SCHEDULER") || t.Contains("SCHEDULE_TASK_UPDATE_SERVERS"))
                                                                          .ToList();
                // While any update-related task is running, the method returns and the buttons
                // keep their current state.
                if (processTaskNames.Count > 0)
                {
                    return;
                }

                var maintenanceMode = ES.Services.System.GetMaintenanceMode();
                // Likewise, when maintenance mode is anything but Off, the method stops before
                // changing the buttons.
                if (maintenanceMode != MaintenanceMode.Off)
                {
                    return;
                }

                var schedules = ES.Services.Scheduler.GetSchedulesByTask(_scheduleTaskId);
                // Start Now is enabled only when some schedule for the task has a type other than
                // Once; Remove is enabled when at least one exists.
                btnStartNow.Enabled = schedules.ToList().Exists(schedule => schedule.ScheduleType != ScheduleType.Once);
                btnRemove.Enabled = schedules.ToList().Count > 0;
            }
            catch (Exception ex)
            {
                MessageBox.RenderMessage(MessageBoxType.Error, "Error", ex.Message, ex);
            }
        }

        protected void btnRemove_Click(object sender, EventArgs e)
        {
            try
            {
                // Deletes the schedule returned for the task id, then leaves the page.
                var schedule = ES.Services.Scheduler.GetScheduleByTask(_scheduleTaskId);
                ES.Services.Scheduler.DeleteSchedule(schedule.ScheduleId);

                RedirectToBrowsePage();
            }
            catch (Exception ex)
            {
                MessageBox.RenderMessage(MessageBoxType.Error, "Error", ex.Message, ex);
            }
        }

        protected void btnStartNow_Click(object sender, EventArgs e)
        {
            try
            {
                // The notification addresses come from a txtMail text box on the parent control;
                // if there is none, txtMail is null and reading Text throws, which the catch
                // reports as an error.
                TextBox txtMail = (TextBox) Parent.FindControl("txtMail");
                // Always builds a OneTime schedule from the current checkbox values and adds it
                // through the scheduler service.
                var createScheduleOnce = CreateSchedule(chkExecuteOnce.Checked.ToString(), chkDisableMaintenanceMode.Checked.ToString(), "OneTime");
                ES.Services.Scheduler.AddScheduleWithNoRestrictions(createScheduleOnce);
                // The addresses are saved in the UpdateDashboard user settings under
                // EmailsNotification, as the save handler also does.
                var userSettingsOnce = ES.Services.Users.GetUserSettings(1, "UpdateDashboard");
                userSettingsOnce["EmailsNotification"] = txtMail.Text;
                ES.Services.Users.UpdateUserSettings(userSettingsOnce);


                RedirectToBrowsePage();
            }
            catch (Exception ex)
            {
                MessageBox.RenderMessage(MessageBoxType.Error, "Error", ex.Message, ex);
            }
        }

        protected void ddlSchedule_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Re-evaluates which day field is visible after the schedule type changes.
            ToggleControls();
        }

        private void ToggleControls()
        {
            // Index 1 shows the weekday box and index 2 the month-day box; daily hides both.
            tblWeekly.Visible = ddlSchedule.SelectedIndex == 1;
            tblMonthly.Visible = ddlSchedule.SelectedIndex == 2;

            if (tblWeekly.Visible)
            {
                // The weekday is clamped to 1..7: "9" becomes "7", and "0", "-2" or non-numeric
                // text (parsed as 0) become "1".
                var day = 0;
                int.TryParse(txtWeekDay.Text, out day);

                if (day > 7) txtWeekDay.Text = 7.ToString();
                if (day <= 0) txtWeekDay.Text = 1.ToString();
            }

            // The range validator runs after clamping, so it checks the corrected value.
            RangeValidatorWeekDay.Validate();
        }

        protected void btnCreateOrUpdateSchedule_Click(object sender, EventArgs e)
        {
            try
            {
                TextBox txtMail = (TextBox)Parent.FindControl("txtMail");
                // Execute once overrides the dropdown with a OneTime type; otherwise
                // ScheduleTypeId maps the selected index.
                var idScheduleType = (chkExecuteOnce.Checked) ? "OneTime" : ScheduleTypeId;
                var createSchedule = CreateSchedule(chkExecuteOnce.Checked.ToString(),chkDisableMaintenanceMode.Checked.ToString(), idScheduleType);
                // ScheduleId 0 means the hidden field held no id, so a new schedule is added; any
                // other id is updated in place.
                if (createSchedule.ScheduleId == 0)
                {
                    var result = ES.Services.Scheduler.AddScheduleWithNoRestrictions(createSchedule);
                    if (result < 0)
                    {
                        // A negative result is an error code, and its absolute value picks the
                        // localized message, so -2 looks up "Error.2".
                        throw new Exception(GetSharedLocalizedString("Error." + (-result)));
                    }
                    // The positive result is the new schedule id, kept in the hidden field.
                    scheduleId.Value = result.ToString();
                }
                else
                {
                    ES.Services.Scheduler.UpdateScheduleWithNoRestrictions(createSchedule);
                }

                // The addresses are saved only after the schedule was stored; a failure above
                // skips this step and the redirect.
                var userSettings = ES.Services.Users.GetUserSettings(1,"UpdateDashboard");
                userSettings["EmailsNotification"] = txtMail.Text.ToString();
                ES.Services.Users.UpdateUserSettings(userSettings);

                RedirectToBrowsePage();
            }
            catch (Exception ex)
            {
                MessageBox.RenderMessage(MessageBoxType.Error, "Save Schedule", ex.Message, ex);
            }
        }

        private ScheduleInfo CreateSchedule(string removeScheduleAfterExecution, string autoDisableMaintenanceMode, string scheduleTypeId)
        {
            // The start time is today at the selected hour and minute with seconds at zero, and
            // moves to tomorrow unless it is still ahead of now. With now at 14:30, 14:45 stays
            // today, while 14:30 or 09:00 moves to tomorrow.
            DateTime curDateTime = DateTime.Now;
            var dtScheduleDateTime = new DateTime(curDateTime.Year, curDateTime.Month, curDateTime.Day, timeStartTime.SelectedValue.Hour, timeStartTime.SelectedValue.Minute, 0);
            if (timeStartTime.SelectedValue.Hour < curDateTime.Hour)
            {
                dtScheduleDateTime = dtScheduleDateTime.AddDays(1);
            }
            if (timeStartTime.SelectedValue.Hour == curDateTime.Hour)
            {
                if (timeStartTime.SelectedValue.Minute <= curDateTime.Minute)
                {
                    dtScheduleDateTime = dtScheduleDateTime.AddDays(1);
                }
            }

            // WeekMonthDay parses the weekday box for index 1 and the month-day box for any other
            // index; int.Parse throws on empty or non-numeric text, which the calling handler
            // reports. ScheduleId is 0 when the hidden field is empty.
            var schedule = new ScheduleInfo()
            {
                // Parameters
                Parameters = new []{

                    new ScheduleTaskParameterInfo // Server Machines
                    {
                        // Selected servers are joined by primary server id into the
                        // comma-separated form that BindSchedule splits again.
                        TaskId = _scheduleTaskId,
                        DataType = ScheduleTaskParameterType.String,
                        ParameterId = _serverMachinesId,
                        ParameterValue = string.Join(",", ServerMachinesDropDownList.GetSelectedServersMachines.Select(sm => sm.PrimaryServerId))
                    },
                    new ScheduleTaskParameterInfo // Auto Disable Maintenance Mode
                    {
                        TaskId = _scheduleTaskId,
                        DataType = ScheduleTaskParameterType.Boolean,
                        ParameterId = _autoDisableMaintenanceMode,
                        ParameterValue = autoDisableMaintenanceMode
                    },
                    new ScheduleTaskParameterInfo // Remove Schedule after execution.
                    {
                        TaskId = _scheduleTaskId,
                        DataType = ScheduleTaskParameterType.Boolean,
                        ParameterId = _removeScheduleAfterExecutionParameterId,
                        ParameterValue = removeScheduleAfterExecution
                    }},

                PackageId = 1,
                TaskId = _scheduleTaskId,

                ScheduleName = "UpgradeServerByScheduledTimeTask",

                ScheduleTypeId = scheduleTypeId, //OneTime, Daily, Weekly or Monthly
                FromTime = new DateTime(2000, 01, 01),
                ToTime = new DateTime(2000, 01, 01, 23, 59, 59),
                Interval = 3600,
                StartTime = dtScheduleDateTime,
                MaxExecutionTime = 7200,
                PriorityId = "Normal",
                Enabled = true,
                WeekMonthDay = int.Parse(ddlSchedule.SelectedIndex == 1 ? txtWeekDay.Text : txtMonthDay.Text),
                HistoriesNumber = 0,
                ScheduleId = (!string.IsNullOrEmpty(scheduleId.Value)) ? Convert.ToInt32(scheduleId.Value) : 0

            };



            return schedule;
        }

        /// <summary>
        /// Maps the dropdown index to the scheduler's type name: 0 Daily, 1 Weekly, 2 Monthly; any
        /// other index, including -1 for no selection, throws.
        /// </summary>
        private string ScheduleTypeId
        {
            get
            {
                switch (ddlSchedule.SelectedIndex)
                {
                    case 0:
                        return "Daily";
                    case 1:
                        return "Weekly";
                    case 2:
                        return "Monthly";
                    default:
                        throw new Exception("Wrong Schedule Type");
                }
            }
        }
    }
}
