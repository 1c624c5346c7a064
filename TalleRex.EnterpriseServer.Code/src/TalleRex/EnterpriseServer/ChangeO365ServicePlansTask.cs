/*
 * Runs a one-off background job that reads an organization id, a JSON array of action strings and
 * an initiator address from the top background task, and passes the actions to the Office 365
 * license controller to change users' service plans. The controller's thread limit comes from the
 * "MultithreadingSettings" system settings, which are read under the administrator account type.
 * Any exception becomes a single failed result that carries its message. The finally block always
 * clears the organization's pending batch flag, mails a per-user result letter and deletes the
 * task's own schedule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Extensions;
using TalleRex.EnterpriseServer.MailTemplate;
using TalleRex.EnterpriseServer.MailTemplate.Models;
using TalleRex.Providers.Common;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnlineServices.AzureAD;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer
{
    public class ChangeO365ServicePlansTask : SchedulerTask
    {
        public const string ScheduleTaskId = "SCHEDULE_TASK_CHANGE_O365_SERVICEPLANS";

        public const string ItemIDParameter = "ITEM_ID";
        public const string ActionsDataSerializedParameter = "ACTIONS_DATA_SERIALIZED";
        public const string InitiatorEmailParameter = "INITIATOR_EMAIL";

        public override void DoWork()
        {
            // Stays null if the job fails before the package owner is loaded; SendNotifyMessage
            // then takes the template from the task's user instead.
            UserInfo customer = null;
            // Stays 0 if parsing fails, and the finally block then reads and writes O365 settings
            // for item id 0.
            int itemId = 0;
            string initiatorEmail = "";

            // Starts empty so the finally block can always test it; an empty list gives isFail
            // false and a "Success" letter.
            List<ChangeO365LicenseResultObject> changeO365UsersServicePlansResults = new List<ChangeO365LicenseResultObject>();
            try
            {
                TaskManager.Write("Start ChangeO365ServicePlansTask");
                BackgroundTask topTask = TaskManager.TopTask;

                // int.Parse throws on a non-numeric value, which sends control to the catch block.
                itemId = int.Parse(topTask.GetParamValue(ItemIDParameter).ToString());
                string actionsDataSerialized = topTask.GetParamValue(ActionsDataSerializedParameter).ToString();
                initiatorEmail = topTask.GetParamValue(InitiatorEmailParameter).ToString();

                TaskManager.WriteParameter("itemId", itemId);
                TaskManager.WriteParameter("actionsDataSerialized", actionsDataSerialized);

                var organization = OrganizationController.GetOrganization(itemId);
                customer = PackageController.GetPackageOwner(organization.PackageId);

                // The parameter must be a JSON array of strings, such as ["a","b"]; each string is
                // one action for the controller.
                string[] actionsArray = JsonConvert.DeserializeObject<string[]>(actionsDataSerialized);

                // This initial 10 is replaced by whatever GetInt returns from the system settings.
                var maxThreadsNumber = 10;

                SecurityContext.ExecuteBehalf(SecurityContext.UserAccountType.Administrator, () =>
                    {
                        var multithreadingSettings = SystemController.GetSystemSettings("MultithreadingSettings");
                        maxThreadsNumber = multithreadingSettings.GetInt("MaxThreadsNumber");
                    }
                );

                // Per-user outcomes returned here feed the letter built in SendNotifyMessage.
                changeO365UsersServicePlansResults = Singleton<Office365LicensesController>.Inst.ChangeO365UsersServicePlans(actionsArray, maxThreadsNumber);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                // The failure entry has no user principal name or license name, so its letter line
                // shows only the error part.
                changeO365UsersServicePlansResults.Add(new ChangeO365LicenseResultObject()
                {
                    ErrorCodes = new List<string>() { ex.Message },
                    IsSuccess = false,
                });
            }
            finally
            {
                // The pending flag is cleared on success and failure alike.
                OrganizationO365Settings organizationO365Settings = OrganizationController.GetOrganizationO365Settings(itemId);
                organizationO365Settings.BatchAssignOrChangeLicensesPending = false;
                OrganizationController.UpdateOrganizationO365Settings(itemId, organizationO365Settings);

                TaskManager.Write("End ChangeO365ServicePlansTask");
                // One failed entry marks the whole run as failed; three results with one failure
                // give "Fail".
                var isFail = changeO365UsersServicePlansResults.Any(item => !item.IsSuccess);
                SendNotifyMessage(changeO365UsersServicePlansResults, isFail, customer, initiatorEmail);

                // Removes this task's schedule, so the job does not repeat.
                DataProvider.DeleteSchedule(SecurityContext.User.UserId, TaskManager.TopTask.ScheduleId);
            }
        }

        private void SendNotifyMessage(List<ChangeO365LicenseResultObject> changeServicePlansResult, bool isFail, UserInfo customer, string initiatorEmail)
        {
            // Format and fallback recipient come from the task's user, while the template comes
            // from the customer, or from the task's user when no customer was loaded.
            UserInfo user = UserController.GetUser(TaskManager.TopTask.UserId);

            bool isHtml = user.HtmlMail;

            MailTemplateItem mailTemplate = UserController.GetMailTemplate((customer ?? user).UserId, "ChangeO365ServicePlansLetter");

            string from = mailTemplate.From;
            string cc = mailTemplate.CC;
            string subject = mailTemplate.Subject;
            var priority = mailTemplate.Priority;
            // The task user's HtmlMail flag selects both the body variant and the isHtml argument
            // passed to SendMessage.
            string body = isHtml ? mailTemplate.HtmlBody : mailTemplate.TextBody;

            // Each result becomes one line: a success gives "'<license>' Success changed", and a
            // failure gives "'<license>' Error <message>".
            UsersLogInfoLetter usersLogInfoLetter = new UsersLogInfoLetter()
            {
                Customer = customer,
                Result = isFail ? "Fail" : "Success",
                UsersLogInfo = changeServicePlansResult.Select(r => new UsersLogInfoLetter.UserLogInfo()
                    {
                        UserPrincipalName = r.UserPrincipalName, 
                        Text = r.IsSuccess ? $"'{r.LicenseName}' Success changed" : $"'{r.LicenseName}' Error {r.ErrorMessage}"

                    })
                    .ToList()
            };

            // Falls back to the task user's own address when no initiator address was passed.
            string to = string.IsNullOrEmpty(initiatorEmail) ? user.Email : initiatorEmail;
            Common.MailTemplate.TemplateHashtable hashtable = usersLogInfoLetter.GetTemplateHashtable();

            // Placeholders in body and subject are filled from the hashtable of the letter model,
            // which holds the customer, the overall result and the per-user lines.
            body = PackageController.EvaluateTemplate(body, hashtable);
            subject = PackageController.EvaluateTemplate(subject, hashtable);


            TaskManager.WriteParameter("to", to);
            TaskManager.WriteParameter("subject", subject);

            MailHelper.SendMessage(from, to, cc, subject, body, UserController.GetUserGlobalMailCSSSettings(user.UserId), priority, isHtml);
        }


    }
}
