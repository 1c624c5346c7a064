/*
 * Background job that imports Azure AD users into an organization and mails an import report.
 * DoWork reads these values from the top task: the organization id, a JSON array of users,
 * location and service level ids, the selecting user and an optional initiator address. It turns
 * each user into an ExchangeAccount and passes the list to ImportO365Users. The finally block
 * clears the organization's pending import flag, mails the result and deletes the schedule. The
 * report lines come from the import result's info messages, each split on '|'.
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
using TalleRex.Providers.ResultObjects;
using TalleRex.EnterpriseServer.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.MailTemplate.Models;
using TalleRex.Providers.HostedSolution.WKServices;

namespace TalleRex.EnterpriseServer
{
    public class AzureADUsersImportTask: SchedulerTask
    {
        public const string ScheduleTaskId = "SCHEDULE_TASK_IMPORT_AZURE_AD_USERS";

        public const string ItemIDParameter = "ITEM_ID";
        public const string ExchangeAccountsSerializedParameter = "EXCHANE_ACCOUNTS_SERIALIZED";
        public const string LocationIdParameter = "LOCATION_ID";
        public const string ServiceLevelIdParameter = "SERVICE_LEVEL_ID";
        public const string SelectedUserIdParameter = "SELECTED_USER_ID";
        public const string InitiatorEmailParameter = "INITIATOR_EMAIL";

        public override void DoWork()
        {
            UserInfo customer = null;
            var itemId = 0;
            var initiatorEmail = "";
            // A fresh IntResult, so the finally block can read IsSuccess and InfoMessages even
            // when the import call never ran.
            IntResult importResult = new IntResult();
            try
            {
                TaskManager.Write("Start AzureADUsersImportTask");

                // task context
                var task = TaskManager.TopTask;
                
                itemId = int.Parse(task.GetParamValue(ItemIDParameter).ToString());
                var exchangeAccountsSerialized = task.GetParamValue(ExchangeAccountsSerializedParameter).ToString();
                var locationId = int.Parse(task.GetParamValue(LocationIdParameter).ToString());
                var serviceLevelId = int.Parse(task.GetParamValue(ServiceLevelIdParameter).ToString());
                var selectedUserId = int.Parse(task.GetParamValue(SelectedUserIdParameter).ToString());
                initiatorEmail = task.GetParamValue(InitiatorEmailParameter).ToString();

                // Only UserPrincipalName and DisplayName carry over from each imported user; every
                // other ExchangeAccount member keeps its default.
                var exchangeAccounts = JsonConvert.DeserializeObject<AzureADImportedUser[]>(exchangeAccountsSerialized).Select(user => new ExchangeAccount()
                {
                    UserPrincipalName = user.UserPrincipalName,
                    DisplayName = user.DisplayName
                }).ToList();

                var selectedUser = UserController.GetUser(selectedUserId);

                TaskManager.WriteParameter("itemId", itemId);
                TaskManager.WriteParameter("locationId", locationId);
                TaskManager.WriteParameter("serviceLevelId", serviceLevelId);
                TaskManager.WriteParameter("selectedUserId", selectedUserId);
                // Logs principal names joined by ';', e.g. "u1" and "u2" give "u1;u2;", and
                // TrimEnd removes the trailing separator.
                TaskManager.WriteParameter("accounts", exchangeAccounts.Select(a => a.UserPrincipalName).Aggregate("",
                    (upns, upn) => upns + upn + ";").TrimEnd(';'));

                var organization = OrganizationController.GetOrganization(itemId);
                customer = PackageController.GetPackageOwner(organization.PackageId);

                // The returned IntResult supplies both the success flag and the per-user messages
                // used in the report mail.
                importResult = MicrosoftOnlineServicesController.ImportO365Users(itemId, exchangeAccounts, locationId,
                                   serviceLevelId, selectedUser);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
            }
            finally
            {
                var orgO365Settings = OrganizationController.GetOrganizationO365Settings(itemId);
                // Reset in finally, so an import that threw still clears the pending flag in the
                // organization's O365 settings.
                orgO365Settings.AADUsersImportPending = false;
                OrganizationController.UpdateOrganizationO365Settings(itemId, orgO365Settings);

                TaskManager.Write("End AzureADUsersImportTask");

                var isFailed = !importResult.IsSuccess;
                // Mail is sent even when the import failed, as long as the package owner was
                // loaded; without it there is no template to send from.
                if (customer != null)
                    SendNotifyMessage(importResult.InfoMessages, isFailed, customer, initiatorEmail);

                // Deletes this task's schedule after the run, using the current security context's
                // user id.
                DataProvider.DeleteSchedule(SecurityContext.User.UserId, TaskManager.TopTask.ScheduleId);
            }
        }

        /// <summary>
        /// Sends the import report using the customer's AADUsersImportLetter template. It goes to
        /// the initiator address, or to the top task's user when none was given.
        /// </summary>
        private void SendNotifyMessage(List<string> logRecords, bool isFail, UserInfo customer, string initiatorEmail)
        {
            var selectedUser = UserController.GetUser(TaskManager.TopTask.UserId);
            var htmlMail = selectedUser.HtmlMail;

            var template = UserController.GetMailTemplate(customer.UserId, "AADUsersImportLetter");

            var from = template.From;
            var cc = template.CC;
            var subject = template.Subject;
            var priority = template.Priority;
            // The task user's HtmlMail flag selects the HTML or text body and is passed through to
            // SendMessage.
            var body = htmlMail ? template.HtmlBody : template.TextBody;
            
            var model = new UsersLogInfoLetter
            {
                Customer = customer,
                Result = isFail ? "Fail" : "Success",
                UsersLogInfo = logRecords.Select(r =>
                {
                    var result = new MailTemplate.Models.UsersLogInfoLetter.UserLogInfo();
                    // Each message must hold a '|', e.g. "u1|Created" gives principal "u1" and
                    // text "Created". Text after a second '|' is dropped, and a message with no
                    // '|' makes userInfo[1] throw IndexOutOfRangeException.
                    var userInfo = r.Split('|');
                    result.UserPrincipalName = userInfo[0];
                    result.Text = userInfo[1];
                    return result;
                }).ToList()
            };

            // The model's values are flattened into one hashtable that fills placeholders in both
            // subject and body.
            var auditLog = model.GetTemplateHashtable();

            subject = PackageController.EvaluateTemplate(subject,
                auditLog);

            body = PackageController.EvaluateTemplate(body,
                auditLog);

            // An empty or null initiator address falls back to the task user's own email.
            var to = string.IsNullOrEmpty(initiatorEmail) ? selectedUser.Email : initiatorEmail;

            TaskManager.WriteParameter("to", to);
            TaskManager.WriteParameter("subject", subject);

            MailHelper.SendMessage(from, to, cc, subject, body, UserController.GetUserGlobalMailCSSSettings(selectedUser.UserId), priority, htmlMail);
        }
    }
}
