/*
 * Lets a user send a report for the current organization once or keep it on a recurring schedule.
 * Page_Load stores the organization's ids in hidden fields, and on the first request BindSchedule
 * loads the existing schedule into the form. GetSchedule finds the recurring schedule of
 * ControledTaskId whose ORGANIZATION_ID parameter matches the organization. CreateSchedule builds
 * a ScheduleInfo from the form, which the send-now and save handlers then add or update.
 * ControledTaskId and ReportTaskName are read by these methods, so they need values before any
 * event runs.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using TalleRex.Core.Web.UI.Utils;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.SkinControls;


namespace TalleRex.Portal.ScheduleTaskControls
{
    public partial class RunSendReportTask : TalleRexModuleBase
    {
        /// <summary>
        /// Prefix of the schedule name: CreateSchedule produces "ReportTaskName: organization id".
        /// </summary>
        public string ReportTaskName { get; set; }
        /// <summary>
        /// GetSchedule matches schedules on this id, and CreateSchedule writes it into the schedule
        /// and into each of its parameters.
        /// </summary>
        public string ControledTaskId { get; set; }

        /// <summary>
        /// Errors thrown during base pre-render are shown as a warning message instead of
        /// propagating.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            try
            {
                base.OnPreRender(e);
            }
            catch (Exception ex)
            {
                MessageHelper.RenderMessage(MessageBoxType.Warning, ex.Message, "", ex);
            }
        }

        /// <summary>
        /// Raised by btnCancel_Click with the button's sender and args; nothing happens when no
        /// handler is attached.
        /// </summary>
        public event EventHandler ExitFromPage;

        protected void Page_Load(object sender, EventArgs e)
        {
            // The hidden field records which organization the fields were loaded for. The lookups
            // run on the first request and again only when PanelRequest.ItemID differs from the
            // stored value.
            if (itemIdOfOrg.Value != PanelRequest.ItemID.ToString())
            {
                try
                {
                    // A blank send-now address is filled with the email of the package's user, and
                    // the scheduled address is overwritten with the same value.
                    if (string.IsNullOrEmpty(txtMail.Text.Trim()))
                    {
                        var acc = UsersHelper.GetCachedUserById(ES.Services.Packages.GetPackage(PanelRequest.SpaceID).UserId);
                        txtMail.Text = txtMailForSchedule.Text = acc.Email;
                    }
                    var orginfo = ES.Services.Organizations.GetOrganization(PanelRequest.ItemID);
                    // This is written only after both lookups succeed, so if either throws, the
                    // old id stays and the lookup is retried on the next request.
                    itemIdOfOrg.Value = PanelRequest.ItemID.ToString();
                    organizationId.Value = orginfo.OrganizationId;
                    organizationPackageId.Value = orginfo.PackageId.ToString();
                }
                catch (Exception ex)
                {
                    MessageHelper.RenderMessage(MessageBoxType.Error, "Get Organization Info", ex.Message, ex);
                }
            }

            // scheduleId starts at 0, and BindSchedule replaces it when a matching schedule
            // exists. Postbacks do not rebind.
            if (!IsPostBack)
            {
                scheduleId.Value = "0";
                BindSchedule();
            }
        }

        /// <summary>
        /// The Scheduler returns the package's data as two tables: table 0 holds schedules and
        /// table 1 holds their parameters. Schedules are kept only if they belong to
        /// ControledTaskId and their type is not OneTime (compared in lower case). The filter keeps
        /// one-time send-now schedules, which carry the same ORGANIZATION_ID, from being returned.
        /// </summary>
        private ScheduleInfo GetSchedule()
        {
            var orginfo = ES.Services.Organizations.GetOrganization(PanelRequest.ItemID);
            var sch = ES.Services.Scheduler.GetSchedules(Convert.ToInt32(orginfo.PackageId));
            // Field<int> and Field<DateTime> throw on database nulls, so one row with an empty
            // numeric or time column makes the whole call fail.
            var schedules = sch.Tables[0].AsEnumerable()
                .Select(r => new ScheduleInfo
                {
                    ScheduleId = r.Field<int>("ScheduleID"),
                    TaskId = r.Field<string>("TaskID"),
                    ScheduleTypeId = r.Field<string>("ScheduleTypeID"),
                    FromTime = r.Field<DateTime>("FromTime"),
                    ToTime = r.Field<DateTime>("ToTime"),
                    StartTime = r.Field<DateTime>("StartTime"),
                    WeekMonthDay = r.Field<int>("WeekMonthDay"),
                    Interval = r.Field<int>("Interval"),
                    MaxExecutionTime = r.Field<int>("MaxExecutionTime")
                })
                .Where(s => s.TaskId == ControledTaskId && s.ScheduleTypeId.ToLower() != "onetime")
                .ToList();
            // This query is deferred: it is enumerated again for each schedule in the loop below.
            var parameters = sch.Tables[1].AsEnumerable()
                .Select(r => new
                {
                    ScheduleId = r.Field<int>("ScheduleID"),
                    ParameterId = r.Field<string>("ParameterId"),
                    ParameterValue = r.Field<string>("ParameterValue")
                })
                .Where(p => schedules.Any(s => s.ScheduleId == p.ScheduleId));

            foreach (var schedule in schedules)
            {
                schedule.Parameters = parameters.Where(p => p.ScheduleId == schedule.ScheduleId)
                    .Select(p => new ScheduleTaskParameterInfo
                    {
                        ParameterId = p.ParameterId,
                        ParameterValue = p.ParameterValue
                    }).ToArray();
            }
            // The match is exact and case-sensitive. When several schedules match, the first in
            // table order is returned; when none match, null is returned.
            return schedules.FirstOrDefault(s => s.Parameters.Any(p => p.ParameterId == "ORGANIZATION_ID" && p.ParameterValue == orginfo.OrganizationId));
        }

        private void BindSchedule()
        {


            try
            {
                // With no schedule, the checkbox is unchecked and the panel hidden. Otherwise the
                // schedule's EMAIL, start time, day and max execution time are copied into the
                // form.
                var info = GetSchedule();
                cbEnableSchedule.Checked = info != null;
                panelSchedule.Visible = cbEnableSchedule.Checked;

                var mailparam = info?.Parameters.FirstOrDefault(p => p.ParameterId == "EMAIL");
                if (mailparam != null)
                {
                    txtMailForSchedule.Text = mailparam.ParameterValue;
                }

                if (info == null)
                {
                    // Without a schedule, the max execution time defaults to 86400, the same value
                    // btnSendNow_Click passes.
                    intMaxExecutionTime.Interval = 86400;
                    return;
                }
                scheduleId.Value = info.ScheduleId.ToString();
                timeStartTime.SelectedValue = info.StartTime;
                // The stored WeekMonthDay goes into both day boxes; CreateSchedule later reads
                // back only the box that matches the selected type.
                txtWeekDay.Text = info.WeekMonthDay.ToString();
                txtMonthDay.Text = info.WeekMonthDay.ToString();
                intMaxExecutionTime.Interval = info.MaxExecutionTime;
                // Drop-down positions follow ScheduleTypeId: 0 Daily, 1 Weekly, 2 Monthly. Any
                // other type leaves the selection unchanged.
                switch (info.ScheduleType)
                {
                    case ScheduleType.Daily:
                        ddlSchedule.SelectedIndex = 0;
                        break;
                    case ScheduleType.Weekly:
                        ddlSchedule.SelectedIndex = 1;
                        break;
                    case ScheduleType.Monthly:
                        ddlSchedule.SelectedIndex = 2;
                        break;
                }
                ToggleControls();
            }
            catch (Exception ex)
            {
                MessageHelper.RenderMessage(MessageBoxType.Error, "GetSchedule", ex.Message, ex);
            }
        }
        protected void btnCancel_Click(object sender, EventArgs e)
        {
            ExitFromPage?.Invoke(sender, e);
        }

        protected void btnSendNow_Click(object sender, EventArgs e)
        {
            try
            {
                // Queues a OneTime schedule whose REMOVE_SCHEDULE_AFTER_EXECUTION is "true".
                var schedule = CreateSchedule("true", "OneTime", 86400);

                // EMAIL is replaced because CreateSchedule fills it from txtMailForSchedule, while
                // the send-now address is in txtMail.
                schedule.Parameters.First(info => info.ParameterId == "EMAIL").ParameterValue = txtMail.Text;

                var result = ES.Services.Scheduler.AddScheduleWithNoRestrictions(schedule);

                if (result >= 0)
                {
                    MessageHelper.RenderMessage(MessageBoxType.Information, "Report is calculating now and will soon be sent to Email");
                }

                else
                {
                    // A negative result is an error code turned into a shared string key: for
                    // example -3 looks up "Error.3".
                    var error = GetSharedLocalizedString("Error." + (-result));

                    MessageHelper.RenderMessage(MessageBoxType.Error, error);
                }
            }
            catch (Exception ex)
            {
                MessageHelper.RenderMessage(MessageBoxType.Error, "Send Report Now", ex.Message, ex);
            }
        }

        /// <summary>
        /// Unchecking deletes the schedule found by GetSchedule (id 0 when there is none) and
        /// resets scheduleId. Checking requires a send-now address, switches the type to Monthly
        /// and saves. Any failure puts the checkbox back, and the panel then follows its final
        /// state.
        /// </summary>
        protected void cbEnableSchedule_OnCheckedChanged(object sender, EventArgs e)
        {

            if (!cbEnableSchedule.Checked)
            {
                try
                {
                    var existing = GetSchedule();
                    var result = ES.Services.Scheduler.DeleteScheduleWithNoRestrictions(existing?.ScheduleId ?? 0);
                    scheduleId.Value = "0";
                    MessageHelper.RenderMessage(MessageBoxType.Information, "Schedule removed");
                }
                catch (Exception ex)
                {
                    MessageHelper.RenderMessage(MessageBoxType.Error, "Remove Schedule", ex.Message, ex);
                    cbEnableSchedule.Checked = true;
                }
            }
            else
            {
                try
                {
                    
                    if (string.IsNullOrEmpty(txtMail.Text.Trim()))
                    {
                        throw new Exception("Email is Empty");
                    }
                    ddlSchedule.SelectedIndex = 2;
                    ToggleControls();
                    // A null EventArgs makes btnSaveSchedule_Click skip its success message and
                    // rethrow errors into the catch below, so only one message is shown.
                    btnSaveSchedule_Click(this, null);
                    MessageHelper.RenderMessage(MessageBoxType.Information, "New Schedule created");
                }
                catch (Exception ex)
                {
                    MessageHelper.RenderMessage(MessageBoxType.Error, "Enable Schedule", ex.Message, ex);
                    cbEnableSchedule.Checked = false;
                }
            }
            panelSchedule.Visible = cbEnableSchedule.Checked;
        }

        protected void ddlSchedule_SelectedIndexChanged(object sender, EventArgs e)
        {
            ToggleControls();
        }

        /// <summary>
        /// Shows the weekly table for index 1 and the monthly table for index 2, and neither for
        /// Daily. A visible weekly day is clamped to 1–7: "9" becomes "7", and "0" or "-2" becomes
        /// "1". Text that fails TryParse sets day to 0, so it also becomes "1".
        /// </summary>
        private void ToggleControls()
        {
            tblWeekly.Visible = ddlSchedule.SelectedIndex == 1;
            tblMonthly.Visible = ddlSchedule.SelectedIndex == 2;

            if (tblWeekly.Visible)
            {
                var day = 1;
                int.TryParse(txtWeekDay.Text, out day);
                if (day > 7)
                {
                    txtWeekDay.Text = "7";
                }
                if (day <= 0)
                {
                    txtWeekDay.Text = "1";
                }

            }
            RangeValidatorWeekDay.Validate();
        }

        /// <summary>
        /// Maps the drop-down index to the scheduler type id. Any other index, including -1 for no
        /// selection, throws.
        /// </summary>
        private string ScheduleTypeId
        {
            get
            {
                switch (ddlSchedule.SelectedIndex)
                {
                    case 0: return "Daily";
                    case 1: return "Weekly";
                    case 2: return "Monthly";
                    default: throw new Exception("Wrong Schedule Type");
                }
            }
        }

        /// <summary>
        /// Saves a recurring schedule with REMOVE_SCHEDULE_AFTER_EXECUTION "false". When
        /// CreateSchedule found no existing schedule (id 0), it is added and the non-negative
        /// result is stored in scheduleId; otherwise it is updated. A null e marks a call from
        /// cbEnableSchedule_OnCheckedChanged.
        /// </summary>
        protected void btnSaveSchedule_Click(object sender, EventArgs e)
        {
            try
            {
                var info = CreateSchedule("false", ScheduleTypeId, intMaxExecutionTime.Interval);
                if (info.ScheduleId == 0)
                {
                    var result = ES.Services.Scheduler.AddScheduleWithNoRestrictions(info);
                    if (result < 0)
                    {
                        // Negative results are error codes mapped to shared strings, as in
                        // btnSendNow_Click.
                        throw new Exception(GetSharedLocalizedString("Error." + (-result)));
                    }
                    scheduleId.Value = result.ToString();
                }
                else
                {
                    ES.Services.Scheduler.UpdateScheduleWithNoRestrictions(info);
                }
                if (e != null)
                {
                    MessageHelper.RenderMessage(MessageBoxType.Information, "Schedule saved");
                }
            }
            catch (Exception ex)
            {
                if (e == null)
                {
                    throw;
                }
                MessageHelper.RenderMessage(MessageBoxType.Error, "Save Schedule", ex.Message, ex);
            }
        }




        /// <summary>
        /// Builds a ScheduleInfo for ControledTaskId from the form. It has EMAIL from
        /// txtMailForSchedule, the organization's ORGANIZATION_ID, and the given
        /// REMOVE_SCHEDULE_AFTER_EXECUTION flag. The organization is fetched twice per call, once
        /// here and once inside GetSchedule.
        /// </summary>
        private ScheduleInfo CreateSchedule(string removeScheduleAfterExecution, string scheduleTypeId, int maxExecutionTime)
        {
            var orginfo = ES.Services.Organizations.GetOrganization(PanelRequest.ItemID);
            var existing = GetSchedule();
            var info = new ScheduleInfo();
            info.Parameters = new[] {
                        new ScheduleTaskParameterInfo
                        {
                            TaskId = ControledTaskId,
                            DataType = ScheduleTaskParameterType.String,
                            ParameterId = "EMAIL",
                            ParameterValue = txtMailForSchedule.Text
                        },
                        new ScheduleTaskParameterInfo
                        {
                            TaskId = ControledTaskId,
                            DataType = ScheduleTaskParameterType.String,
                            ParameterId = "ORGANIZATION_ID",
                            ParameterValue = orginfo.OrganizationId
                        },
                        new ScheduleTaskParameterInfo
                        {
                            TaskId = ControledTaskId,
                            DataType = ScheduleTaskParameterType.Bool,
                            ParameterId = "REMOVE_SCHEDULE_AFTER_EXECUTION",
                            ParameterValue = removeScheduleAfterExecution
                        }
                    };
            info.PackageId = Convert.ToInt32(orginfo.PackageId);
            info.TaskId = ControledTaskId;
            info.ScheduleName = ReportTaskName + ": " + orginfo.OrganizationId;
            info.ScheduleTypeId = scheduleTypeId;
            info.FromTime = new DateTime(2000, 1, 1, 0, 0, 0);
            info.ToTime = new DateTime(2000, 1, 1, 23, 59, 59);
            info.Interval = 3600;
            info.StartTime = timeStartTime.SelectedValue;
            info.MaxExecutionTime = maxExecutionTime;
            info.PriorityId = "Normal";
            info.Enabled = true;
            // Weekly reads the weekly box and every other type, Daily included, reads the monthly
            // box. Int32.Parse throws on blank or non-numeric text, and the callers' catch blocks
            // report it.
            info.WeekMonthDay = Int32.Parse(ddlSchedule.SelectedIndex == 1 ? txtWeekDay.Text : txtMonthDay.Text);
            info.HistoriesNumber = 0;
            // Taken from the recurring schedule GetSchedule finds, so 0 here means no matching
            // schedule exists and the save handler adds rather than updates.
            info.ScheduleId = existing?.ScheduleId ?? 0;
            return info;
        }
    }
}
