/*
 * Lets a user request an immediate customers quotas report by email. The address box is pre-filled
 * with the email of the user who owns the current space, and the send button registers a one-time
 * scheduled task that carries that address. Exceptions raised during pre-render are shown as a
 * warning message instead of failing the page.
 */
using System;
using System.Web.UI;
using TalleRex.Portal;
using TalleRex.EnterpriseServer;

namespace TalleRex.Portal.QuotasReport
{
    public partial class SendCustomersQuotasReport : TalleRexModuleBase
    {
        protected override void OnPreRender(EventArgs e)
        {
            try
            {
                // Any exception from the base pre-render is caught and shown as a warning with its
                // message rather than propagating.
                base.OnPreRender(e);
            }
            catch (Exception ex)
            {
                PortalMessages.RenderMessage(MessageBoxType.Warning, ex.Message, "", ex);
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // Looks up the owner of the current space and fills in the email only on first
                // load, so an address typed by the user survives postbacks.
                var userInfo = UsersHelper.GetCachedUserById(ES.Services.Packages.GetPackage(PanelRequest.SpaceID).UserId);
                txtMail.Text = userInfo.Email;
            }
        }

        protected void btnSendNow_Click(object sender, EventArgs e)
        {
            try
            {
                // A OneTime schedule that removes itself after running, with 24 * 3600 = 86400
                // seconds as its maximum execution time.
                var schedule = CreateSchedule("true", "OneTime", 24 * 3600);
                ES.Services.Scheduler.AddScheduleWithNoRestrictions(schedule);
                PortalMessages.RenderMessage(MessageBoxType.Information,
                    "Report is now calculated and will soon be sent to Email", null, null);
            }
            catch (Exception ex)
            {
                PortalMessages.RenderMessage(MessageBoxType.Error, "Send Report Now", ex.Message, ex);
            }
        }

        private ScheduleInfo CreateSchedule(string removeScheduleAfterExecution, string scheduleTypeId, int maxExecutionTime)
        {
            var sc = new ScheduleInfo();

            // Both parameters name the same task id as the schedule; the email parameter carries
            // the text box value exactly as entered.
            sc.Parameters = new[]
                {
                    new ScheduleTaskParameterInfo
                        {
                            TaskId = "SCHEDULE_TASK_CUSTOMERS_QUOTAS_REPORT",
                            DataType = ScheduleTaskParameterType.String,
                            ParameterId = "EMAIL_ADDRESSES_TO_NOTIFY",
                            ParameterValue = txtMail.Text
                        },
                    new ScheduleTaskParameterInfo
                        {
                            TaskId = "SCHEDULE_TASK_CUSTOMERS_QUOTAS_REPORT",
                            DataType = ScheduleTaskParameterType.Boolean,
                            ParameterId = "REMOVE_SCHEDULE_AFTER_EXECUTION",
                            ParameterValue = removeScheduleAfterExecution
                        }
                };
            sc.PackageId = PanelRequest.SpaceID;
            sc.TaskId = "SCHEDULE_TASK_CUSTOMERS_QUOTAS_REPORT";
            sc.ScheduleName = "Send Customers Quotas Report";
            sc.ScheduleTypeId = scheduleTypeId;

            // The window covers a full day, from 00:00:00 to 23:59:59, on a fixed date.
            sc.FromTime = new DateTime(2000, 1, 1, 0, 0, 0);
            sc.ToTime = new DateTime(2000, 1, 1, 23, 59, 59);

            sc.Interval = 3600;
            // The first run is set one minute from now in server local time.
            sc.StartTime = DateTime.Now.AddMinutes(1);
            sc.MaxExecutionTime = maxExecutionTime;
            sc.PriorityId = "Normal";
            sc.Enabled = true;
            sc.WeekMonthDay = 1;
            sc.HistoriesNumber = 0;
            return sc;
        }
    }
}
