/*
 * Page that queues a one-time "send devices missing report" job with the scheduler service, mailed
 * to the address typed by the user. The click handler builds a schedule through CreateSchedule,
 * submits it, and reads the returned id: zero or more means queued, a negative value is an error
 * code turned into a localized message. The job is tied to the SCHEDULE_TASK_DEVICES_REPORT task
 * and gets its email, organization, cleanup and missing-updates settings as typed task parameters.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using TalleRex.EnterpriseServer;

namespace TalleRex.Portal
{
    public partial class DevicesGridMissingReport : TalleRexModuleBase
    {
        /// <summary>
        /// Task id shared by the schedule and by each of its parameters, so every parameter is
        /// attached to the same task.
        /// </summary>
        private string ControledTaskId => "SCHEDULE_TASK_DEVICES_REPORT";
        
        protected void Page_Load(object sender, EventArgs e)
        {
            
        }

        protected void btnSendNow_Click(object sender, EventArgs e)
        {
            try
            {
                // "true" marks the schedule for removal after it runs, and 86400 seconds gives a
                // single run up to 24 hours.
                var schedule = CreateSchedule("true", "OneTime", 86400);
                // Looks up the EMAIL parameter by id; First throws if no parameter has that id,
                // which the catch turns into an error message.
                schedule.Parameters.First(info => info.ParameterId == "EMAIL").ParameterValue = txtMail.Text;
                var scheduleId = ES.Services.Scheduler.AddScheduleWithNoRestrictions(schedule);
                if (scheduleId >= 0)
                {
                    messageText.RenderMessage(MessageBoxType.Information, "Report is calculating now and will soon be sent to Email", null);
                }
                else
                {
                    // A negative id is negated to form the resource key, e.g. -5 gives "Error.5".
                    var errorMessage = GetSharedLocalizedString("Error." + (-scheduleId));
                    messageText.RenderMessage(MessageBoxType.Error, errorMessage, null);
                }
                
            }
            catch (Exception ex)
            {
                messageText.RenderMessage(MessageBoxType.Error, "Send Report Now", ex.Message, ex);
            }
        }
        
        
        /// <summary>
        /// Builds an unsaved schedule with fixed defaults; only the cleanup flag, schedule type and
        /// maximum run time vary by caller.
        /// </summary>
        private ScheduleInfo CreateSchedule(string removeScheduleAfterExecution, string scheduleTypeId, int maxExecutionTime)
        {
            var schedule = new ScheduleInfo();

            schedule.Parameters = new[]
            {
                new ScheduleTaskParameterInfo() {TaskId = ControledTaskId, DataType = ScheduleTaskParameterType.String, ParameterId = "EMAIL", ParameterValue = txtMail.Text},
                new ScheduleTaskParameterInfo() {TaskId = ControledTaskId, DataType = ScheduleTaskParameterType.String, ParameterId = "ORGANIZATION_ID", ParameterValue = "0"},
                new ScheduleTaskParameterInfo() {TaskId = ControledTaskId, DataType = ScheduleTaskParameterType.Boolean, ParameterId = "REMOVE_SCHEDULE_AFTER_EXECUTION", ParameterValue = removeScheduleAfterExecution},
                new ScheduleTaskParameterInfo() {TaskId = ControledTaskId, DataType = ScheduleTaskParameterType.Boolean, ParameterId = "MISSING_UPDATES", ParameterValue = "true"}
            };
            schedule.PackageId = 1;
            schedule.TaskId = ControledTaskId;
            schedule.ScheduleName = "Send Devices Missing Report";
            schedule.ScheduleTypeId = scheduleTypeId;
            // Only the time of day in FromTime and ToTime varies, and together they cover a whole
            // day (00:00:00 to 23:59:59); the date part is a fixed placeholder.
            schedule.FromTime = new DateTime(2000, 1, 1, 0, 0, 0);
            schedule.ToTime = new DateTime(2000, 1, 1, 23, 59, 59);
            schedule.Interval = 3600;
            // The start time is one minute after the call, so a schedule made at 10:00:30 starts
            // at 10:01:30 server local time.
            schedule.StartTime = DateTime.Now.AddMinutes(1);
            schedule.MaxExecutionTime = maxExecutionTime;
            schedule.PriorityId = "Normal";
            schedule.Enabled = true;
            schedule.WeekMonthDay = 1;
            schedule.HistoriesNumber = 0;
            schedule.ScheduleId = 0;
            return schedule;
        }

        
    }
}
