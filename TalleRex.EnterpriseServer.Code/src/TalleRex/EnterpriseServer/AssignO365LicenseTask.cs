/*
 * Background job that assigns one Office 365 license to a batch of accounts and mails the outcome.
 * DoWork reads these values from the top task: the organization item id, a JSON license, a JSON
 * array of account ids, the selecting user and an optional initiator address. It replaces the
 * license name with its offer's display name and hands the id list to the licenses controller. The
 * finally block clears the organization's pending batch flag, sends the mail built by
 * SendNotifyMessage and deletes the schedule. It does this whether or not the assignment ran.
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
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.EnterpriseServer.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.MailTemplate.Models;
using TalleRex.Providers.HostedSolution.WKServices;

namespace TalleRex.EnterpriseServer
{
    public class AssignO365LicenseTask: SchedulerTask
    {
        /// <summary>
        /// Identifier of this schedule task type; the Parameter constants below are the keys DoWork
        /// reads from the top task.
        /// </summary>
        public const string ScheduleTaskId = "SCHEDULE_TASK_ASSIGN_O365_LICENSE";

        public const string ItemIDParameter = "ITEM_ID";
        public const string LicenseSerializedParameter = "LICENSE_SERIALIZED";
        public const string AccountIdsSerializedParameter = "ACCOUNT_IDS_SERIALIZED";
        public const string SelectedUserIdParameter = "SELECTED_USER_ID";
        public const string InitiatorEmailParameter = "INITIATOR_EMAIL";

        public override void DoWork()
        {
            UserInfo customer = null;
            // Declared outside try so the finally block can use them; if parsing fails early,
            // itemId stays 0 and the settings update runs against item 0.
            var itemId = 0;
            var initiatorEmail = "";
            O365UserLicense license = null;
            // Starts empty, so when the assignment never ran the failure check in finally finds no
            // failed items.
            var result = new List<BulkAssignResultItem>();

            try
            {
                TaskManager.Write("Start AssignO365LicenseTask");

                // task context
                var task = TaskManager.TopTask;
                
                itemId = int.Parse(task.GetParamValue(ItemIDParameter).ToString());
                var licenseSerialized = task.GetParamValue(LicenseSerializedParameter).ToString();
                var accountIdsSerialized = task.GetParamValue(AccountIdsSerializedParameter).ToString();
                var selectedUserId = int.Parse(task.GetParamValue(SelectedUserIdParameter).ToString());
                initiatorEmail = task.GetParamValue(InitiatorEmailParameter).ToString();

                license = JsonConvert.DeserializeObject<O365UserLicense>(licenseSerialized);
                // Overwrites Name with the display name of the offer found by OfferId; that name
                // is what the log and the mail model show.
                license.Name = DataProvider.GetO365OfferById(license.OfferId).DisplayName;

                var accountIds = JsonConvert.DeserializeObject<int[]>(accountIdsSerialized);

                var selectedUser = UserController.GetUser(selectedUserId);

                TaskManager.WriteParameter("itemId", itemId);
                TaskManager.WriteParameter("license", license.Name);
                TaskManager.WriteParameter("selectedUserId", selectedUserId);
                // Joins ids with semicolons, e.g. [12, 7, 30] gives "12;7;30;" and TrimEnd drops
                // the last ';' to leave "12;7;30"; an empty array logs "".
                TaskManager.WriteParameter("accountIdsSerialized", accountIds.Select(a => a.ToString()).Aggregate("",
                    (ids, id) => ids + id + ";").TrimEnd(';'));

                var organization = OrganizationController.GetOrganization(itemId);
                // The organization's package owner is the customer whose mail template is used for
                // the notification.
                customer = PackageController.GetPackageOwner(organization.PackageId);

                result = Office365LicensesController.AddO365LicenseToUsers(license, accountIds.ToList(), selectedUser);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
            }
            finally
            {
                var orgO365Settings = OrganizationController.GetOrganizationO365Settings(itemId);
                // Cleared in finally, so a run that threw still clears the pending batch flag in
                // the organization's O365 settings.
                orgO365Settings.BatchAssignOrChangeLicensesPending = false;
                OrganizationController.UpdateOrganizationO365Settings(itemId, orgO365Settings);

                TaskManager.Write("End AssignO365LicenseTask");
                // Any result item with a non-empty StatusCode marks the run as failed; an empty
                // result list is reported as success.
                var isFailed = result.Any(item => !string.IsNullOrEmpty(item.StatusCode));
                SendNotifyMessage(result, isFailed, customer, initiatorEmail, license);

                // Deletes this task's schedule after the run, using the current security context's
                // user id.
                DataProvider.DeleteSchedule(SecurityContext.User.UserId, TaskManager.TopTask.ScheduleId);
            }
        }

        /// <summary>
        /// Mails the per-user outcome using the customer's AssignOffice365License template. It goes
        /// to the initiator address, or to the top task's user when no initiator address was given.
        /// </summary>
        private void SendNotifyMessage(List<BulkAssignResultItem> assignLicenseResult, bool isFail, UserInfo customer, string initiatorEmail, O365UserLicense license)
        {
            var selectedUser = UserController.GetUser(TaskManager.TopTask.UserId);
            var htmlMail = selectedUser.HtmlMail;

            var template = UserController.GetMailTemplate(customer.UserId, "AssignOffice365License");

            var from = template.From;
            var cc = template.CC;
            var subject = template.Subject;
            var priority = template.Priority;
            // The task user's HtmlMail flag picks the HTML or text body and is also passed to
            // SendMessage.
            var body = htmlMail ? template.HtmlBody : template.TextBody;

            var model = new AssignLicenseToUsersLetter
            {
                Customer = customer,
                Result = isFail ? "Fail" : "Success",
                License = license,
                UsersLogInfo = assignLicenseResult.Select(r => new MailTemplate.Models.UsersLogInfoLetter.UserLogInfo
                {
                    UserPrincipalName = r.UserPrincipalName,
                    Text = string.IsNullOrEmpty(r.StatusCode) ? "Success Assigned" : r.StatusCode
                }).ToList()
            };

            var to = string.IsNullOrEmpty(initiatorEmail) ? selectedUser.Email : initiatorEmail;

            // The model's values become one hashtable that fills placeholders in both the body and
            // the subject.
            var data = model.GetTemplateHashtable();

            body = PackageController.EvaluateTemplate(body,
                data);

            subject = PackageController.EvaluateTemplate(subject,
                data);

            TaskManager.WriteParameter("to", to);
            TaskManager.WriteParameter("subject", subject);

            MailHelper.SendMessage(from, to, cc, subject, body, UserController.GetUserGlobalMailCSSSettings(selectedUser.UserId), priority, htmlMail);
        }
    }
}
