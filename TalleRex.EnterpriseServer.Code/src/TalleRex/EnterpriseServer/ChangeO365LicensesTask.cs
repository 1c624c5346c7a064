/*
 * Background job that applies a batch of Office 365 license changes and mails an audit-style
 * report. DoWork reads these values from the top task: the organization id, a JSON array of action
 * strings, the selecting user and an optional initiator address. It passes the array to the
 * singleton licenses controller. The finally block clears the pending batch flag and turns each
 * result into a log record. It mails a report only when at least one record exists, then deletes
 * the schedule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using TalleRex.EnterpriseServer.Base;

using TalleRex.Providers.Common;
using Newtonsoft.Json;
using TalleRex.Providers.HostedSolution;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.MailTemplate;
using TalleRex.EnterpriseServer.MailTemplate.Models;

namespace TalleRex.EnterpriseServer
{
    public class ChangeO365LicensesTask: SchedulerTask
    {
        public const string ScheduleTaskId = "SCHEDULE_TASK_CHANGE_O365_LICENSES";

        public const string ItemIDParameter = "ITEM_ID";
        public const string ActionsDataSerializedParameter = "ACTIONS_DATA_SERIALIZED";
        public const string SelectedUserIdParameter = "SELECTED_USER_ID";
        public const string InitiatorEmailParameter = "INITIATOR_EMAIL";

        public override void DoWork()
        {
            UserInfo customer = null;
            var itemId = 0;
            var initiatorEmail = "";
            // Empty by default, so no mail goes out when the change call throws before returning.
            var apiResultLog = new List<ChangeO365LicenseResultObject>();
            try
            {
                TaskManager.Write("Start ChangeO365LicensesTask");

                // task context
                var task = TaskManager.TopTask;

                itemId = int.Parse(task.GetParamValue(ItemIDParameter).ToString());
                var actionsDataSerialized = task.GetParamValue(ActionsDataSerializedParameter).ToString();
                var selectedUserId = int.Parse(task.GetParamValue(SelectedUserIdParameter).ToString());
                initiatorEmail = task.GetParamValue(InitiatorEmailParameter).ToString();


                // Each string is passed to the controller unchanged; this task does not read its
                // contents.
                var accountIdsWithLicensePacks = JsonConvert.DeserializeObject<string[]>(actionsDataSerialized);

                var selectedUser = UserController.GetUser(selectedUserId);

                TaskManager.WriteParameter("itemId", itemId);
                TaskManager.WriteParameter("selectedUserId", selectedUserId);

                var organization = OrganizationController.GetOrganization(itemId);
                customer = PackageController.GetPackageOwner(organization.PackageId);

                 // The controller returns one result object per processed action; these become the
                 // report's log records.
                 apiResultLog = Singleton<Office365LicensesController>.Inst.ChangeO365UsersLicenses(accountIdsWithLicensePacks, selectedUser);

            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
            }
            finally
            {
                // Cleared in finally, so a run that threw still clears the pending batch flag in
                // the organization's settings.
                var orgO365Settings = OrganizationController.GetOrganizationO365Settings(itemId);
                orgO365Settings.BatchAssignOrChangeLicensesPending = false;
                OrganizationController.UpdateOrganizationO365Settings(itemId, orgO365Settings);

                TaskManager.Write("End ChangeO365LicensesTask");

                var logRecords = apiResultLog.Select(r =>
                {
                    return new BackgroundTaskLogRecord
                    {
                        Date = r.DateTime,
                        Severity = r.IsSuccess ? 0 : 2,
                        Text =
                            $"{r.ActionType}: Account={r.AccountId} '{r.DisplayName}' '{r.LicenseName}' -> '{r.NewLicenseName}'",
                        ExceptionStackTrace = r.ErrorMessage
                    };
                }).ToList();
                var hasError = logRecords.Any(l => l.Severity == 2);
                // Zero results means zero mail; the schedule is still deleted below.
                if (logRecords.Any())
                {
                    SendNotifyMessage(logRecords, hasError, customer, initiatorEmail);
                }

                // Deletes this task's schedule after the run, using the current security context's
                // user id.
                DataProvider.DeleteSchedule(SecurityContext.User.UserId, TaskManager.TopTask.ScheduleId);
            }
        }


        /// <summary>
        /// Sends the report using the customer's ChangeOffice365Licenses template. It goes to the
        /// initiator address, or to the top task's user when none was given.
        /// </summary>
        private void SendNotifyMessage(List<BackgroundTaskLogRecord> logRecords, bool isFail, UserInfo customer, string initiatorEmail)
        {
            var selectedUser = UserController.GetUser(TaskManager.TopTask.UserId);
            var htmlMail = selectedUser.HtmlMail;

            var template = UserController.GetMailTemplate(customer.UserId, "ChangeOffice365Licenses");

            var from = template.From;
            var cc = template.CC;
            var subject = template.Subject;
            var priority = template.Priority;
            var body = htmlMail ? template.HtmlBody : template.TextBody;

            // AuditLogLetter builds the model from the records and receives the HTML flag and
            // failure state as well.
            var model = AuditLogLetter.GetModel(logRecords, customer, htmlMail, isFail);
            var auditLog = model.GetTemplateHashtable();


            body = PackageController.EvaluateTemplate(body,
                auditLog);

            subject = PackageController.EvaluateTemplate(subject,
                auditLog);

            // An empty or null initiator address falls back to the task user's own email.
            var to = string.IsNullOrEmpty(initiatorEmail) ? selectedUser.Email : initiatorEmail;

            TaskManager.WriteParameter("to", to);
            TaskManager.WriteParameter("subject", subject);

            MailHelper.SendMessage(from, to, cc, subject, body, UserController.GetUserGlobalMailCSSSettings(selectedUser.UserId), priority, htmlMail);
        }
    }
}
